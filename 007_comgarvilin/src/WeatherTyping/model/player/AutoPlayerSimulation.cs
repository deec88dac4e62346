/*
 * Types the current word by walking a route of key steps from a KeyCostEstimator, emitting each
 * step once its scaled cost fits within the elapsed time. SetInputMethod creates the estimator
 * from the keyboard. StartInput resets the estimator for the word and records a start offset.
 * GetInput then advances _position along Route. Level sets the divisor _rate, so higher levels
 * shrink every cost and type faster. When a key does not match, the estimator is reset from the
 * new automaton state, the route restarts, and the reset's cost is added to the offset.
 */
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.player
{
	/// <summary>
	/// シミュレーション式で実際に指を動かした時の速度を推定し、
	/// その速度で入力をしていきます。
	/// </summary>
	public class AutoPlayerSimulation : IAutoPlayer
	{
		/// <summary>
		/// Each level step adds this much to the divisor: level 0 gives 0.3, level 2 gives 0.9 and
		/// level 9 gives 3.0.
		/// </summary>
		private double LEVEL_RATE = 0.3;

		public virtual int Version { get { return 1; } }
		public virtual string ID { get { return Author + ":Simulation:" + Version.ToString(); } }
		public virtual string Name { get { if (Language == "ja-JP") return "シミュレーション"; else return "Simulation"; } }
		public string Author { get { return "Garvilin System"; } }
		public virtual string Memo { get { if (Language == "ja-JP") return "シミュレーションにもとづいたタイピング"; else return "Type keys with simulation"; } }
		public virtual string Language { get; set; }
		public string[] LevelString { get; }
		/// <summary>
		/// Computed only in the Level setter, so Level must be assigned before StartInput or
		/// GetInput divides by it.
		/// </summary>
		private double _rate;
		private int _level;
		private KeyCostEstimator _estimator;
		/// <summary>
		/// Scaled time before the first key. It grows on every reset after a mismatch.
		/// </summary>
		private int _initial;
		/// <summary>
		/// Index of the next Route step to emit. It restarts at 0 after each reset.
		/// </summary>
		private int _position;
		/// <summary>
		/// Sum of the scaled costs of the keys emitted since the last StartInput. Together with
		/// _initial it gives the time at which the next key may be sent.
		/// </summary>
		private int _totalCost;

		public AutoPlayerSimulation()
		{
			LevelString = new string[10];
			for (int i = 0; i < 10; i++)
			{
				LevelString[i] = "Lv. " + (i + 1).ToString();
			}
		}

		public int Level
		{
			get { return _level; }
			set
			{
				_level = value;
				if (_level < 0)
					_level = 0;
				if (_level >= LevelString.Count())
					_level = LevelString.Count() - 1;
				// Example: Level 2 gives _rate 0.9, so a raw cost of 90 becomes 100 after
				// division.
				_rate = (_level + 1) * LEVEL_RATE;
			}
		}

		public int GetDefaultLevel()
		{
			if (DeviceHelper.IsMobile())
				return 0;
			else
				return 2;
		}

		///// API

		/// <summary>
		/// 単語入力を開始する直前に呼び出されます。
		/// </summary>
		public void Init()
		{
			_position = 0;
			_initial = 0;
			_totalCost = 0;
		}

		/// <summary>
		/// 指定した入力方式に対応しているかどうかを返します。
		/// </summary>
		public bool IsSupport( InputMethod inputMethod)
		{
			return true;
		}

		/// <summary>
		/// 入力方式を指定します。
		/// GetInput はこの入力方式にしたがってキーを選択してください。
		/// </summary>
		public void SetInputMethod(InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard)
		{
			// Only inputKeyboard is used; a new estimator replaces any earlier one each time the
			// input method is set.
			_estimator = new KeyCostEstimator();
			_estimator.Initialize(inputKeyboard);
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
			_position = 0;
			_totalCost = 0;
			// The Reset result, scaled by the level, becomes the delay before the first key of
			// this word.
			_initial = (int)(_estimator.Reset(current) / _rate);
		}

		/// <summary>
		/// 現在の単語の入力を中止します。
		/// ユーザが新しい単語を獲得したり、タイマーが切れたりしたときに呼び出されます。
		/// </summary>
		public void CancelWord()
		{
		}

		public void GetInput(InputAutomaton current, List<( int key, bool correct ) > inputs, int totalTime )
		{
			// 指定時間内に入力できる時間全てだけ、入力を行う。
			while ( _position < _estimator.Route.Count )
			{
				Point point = _estimator.Route[_position].point;
				int cost = (int)(_estimator.Route[_position].cost / _rate);
				// Example: with _initial 100, _totalCost 200 and cost 50, a totalTime of 340 stops
				// here (350 > 340), and the step is retried on the next call.
				if (_initial + _totalCost + cost > totalTime)
					break;

				int c = _estimator.GetKey(_position, point);
				// A shift key is merged with the following step into one input: the key codes are
				// OR-ed, the costs are summed, and two route steps are consumed. A shift on the
				// last step is sent alone.
				if ( _estimator.Shifts.Contains( c ) && _estimator.Route.Count() > _position + 1 )
				{
					_position++;
					Point nextPoint = _estimator.Route[_position].point;
					int nextCost = (int)(_estimator.Route[_position].cost / _rate);
					int nextC = _estimator.GetKey(_position, nextPoint);
					c |= nextC;
					cost += nextCost;
				}

				bool correct = false;
				_totalCost += cost;
				_position++;
				bool matched = false;
				// The correct flag below is true only for the key that brings the automaton into
				// the accepting state.
				current = current.Input(c, out matched);
				if (current.IsAccept())
				{
					correct = true;
				}
				// On a mismatch the route no longer fits the automaton state. The estimator is
				// rebuilt from current, its scaled cost is added to the start offset, and walking
				// restarts from step 0.
				if (!matched)
				{
					_initial += (int)(_estimator.Reset(current) / _rate);
					_position = 0;
				}
				inputs.Add((c, correct));
			}
		}
	}
}
