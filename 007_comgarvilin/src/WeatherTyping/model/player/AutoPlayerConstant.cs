/*
 * Emits keystrokes for the current word at a fixed rate chosen by Level, and never mistypes. Level
 * picks an entry in the rate table. GetInput turns the elapsed totalTime into a running key count
 * and subtracts the keys already emitted since Init, so each call adds only the difference. Every
 * key is read straight off the automaton by the input method's filter, so SetInputMethod must run
 * before GetInput. SetWord, StartInput and CancelWord do nothing in this player.
 */
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.player
{
	/// <summary>
	/// 一定の速度で、ノーミスならば、文字を入力します。
	/// </summary>
	public class AutoPlayerConstant : IAutoPlayer
	{
		public virtual int Version { get { return 1; } }
		public virtual string ID { get { return Author + ":Constant:" + Version.ToString(); } }
		public virtual string Name { get { if (Language == "ja-JP") return "一定"; else return "Constant"; } }
		public string Author { get { return "Garvilin System"; } }
		public virtual string Memo { get { if (Language == "ja-JP") return "一定速度・ノーミス"; else return "Auto typing keys constantly"; } }
		public virtual string Language { get; set; }
		public string[] LevelString { get; }
		/// <summary>
		/// Rate table indexed by Level. The constructor turns each entry into the matching
		/// LevelString label, so both arrays have 29 entries and valid levels are 0 to 28.
		/// </summary>
		private int[] _speed;
		private int _level;
		/// <summary>
		/// Keys emitted since Init. GetInput compares it with the running total implied by
		/// totalTime, so totalTime must count from the same start that Init resets.
		/// </summary>
		private int _typed;
		/// <summary>
		/// Set by SetInputMethod; Input1 dereferences it without a check.
		/// </summary>
		private InputMethod _inputmethod = null;
		private IInputCustom _inputCustom = null;

		public AutoPlayerConstant()
		{
			_speed = new int[] { 5, 10, 20, 40, 60, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1100, 1200, 1300, 1400, 1500 };
			LevelString = new string[_speed.Length];
			for (int i = 0; i < _speed.Length; i++)
			{
				LevelString[i] = _speed[i] + " kpm";
			}
		}

		public int Level
		{
			get { return _level; }
			set
			{
				// Out-of-range values are clamped rather than rejected: -3 becomes 0 and 40
				// becomes 28, the last index.
				_level = value;
				if (_level < 0)
					_level = 0;
				if (_level >= LevelString.Count())
					_level = LevelString.Count() - 1;
			}
		}

		public int GetDefaultLevel()
		{
			// Mobile devices default to index 3, the entry 40; others default to index 9, the
			// entry 300.
			if (DeviceHelper.IsMobile())
				return 3;
			else
				return 9;
		}

		///// API

		/// <summary>
		/// 単語入力を開始する直前に呼び出されます。
		/// </summary>
		public void Init()
		{
			_typed = 0;
		}

		/// <summary>
		/// 指定した入力方式に対応しているかどうかを返します。
		/// </summary>
		public bool IsSupport(InputMethod inputMethod)
		{
			return true;
		}

		/// <summary>
		/// 入力方式を指定します。
		/// GetInput はこの入力方式にしたがってキーを選択してください。
		/// </summary>
		public void SetInputMethod(InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard)
		{
			_inputmethod = inputmethod;
			_inputCustom = inputCustom;
		}

		/// <summary>
		/// 次に入力する単語を指定します。
		/// この単語はデンプレにあるテキストのみで、ひらがな文すら含みません。
		/// </summary>
		public void SetWord(string language, string display, string input)
		{
		}

		/// <summary>
		/// 単語の入力ガイドを受け取ります。
		/// </summary>
		public void StartInput(InputAutomaton current)
		{
		}

		/// <summary>
		/// 現在の単語の入力を中止します。
		/// ユーザが新しい単語を獲得したり、タイマーが切れたりしたときに呼び出されます。
		/// </summary>
		public void CancelWord()
		{
		}

		/// <summary>
		/// The filter computes the next key code c from the automaton, and s receives the filter's
		/// string result. If the word is not yet accepted, c is fed into the automaton, which
		/// always counts as a correct key. The custom parameter is not read; the field _inputCustom
		/// is used instead.
		/// </summary>
		private InputAutomaton Input1(InputAutomaton current, IInputCustom custom, ref string s, ref int c )
		{
			int			sp = 0;
			s = _inputmethod.InputFilter.FromAutomaton(current, current, _inputCustom, out sp, out c );
			if (!current.IsAccept())
			{
				bool matched = false;
				current = current.Input(c, out matched);
			}
			return current;
		}

		public void GetInput(InputAutomaton current, List<(int key, bool correct )> inputs, int totalTime)
		{
			// Worked example at Level 9 (rate 300). With totalTime 1000 the running total is
			// 300000 / 60000 = 5, and _typed is 0, so 5 keys are due. A later call with totalTime
			// 1200 gives 6 - 5 = 1 key. Integer division drops fractions, so keys appear only when
			// a whole one is due.
			int			num = totalTime * _speed[Level] / 60000 - _typed;
			_typed += num;
			int			c = 0;
			string		s = "";
			// _typed has already advanced by num. Once the word is accepted or current is null,
			// the rest of the loop adds nothing, and those due keys are not carried over.
			for (int i = 0; i < num; i++)
			{
				if (current != null)
				{
					if (!current.IsAccept())
					{
						bool matched = false;
						current = Input1(current, _inputCustom, ref s, ref c);
						// A key is reported as correct only when it leaves the automaton in the
						// accepting state, that is, when it completes the word.
						if (current.IsAccept())
						{
							matched = true;
						}
						inputs.Add((c, matched));
					}
				}
			}
		}
	}
}
