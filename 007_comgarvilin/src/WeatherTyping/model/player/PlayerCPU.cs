/*
 * Implements the computer opponent: an `IAutoPlayer` decides which keys are typed, and this class
 * relays words, input methods and resets to it, then turns its keys into P2P action messages.
 * `StartInput` opens a wait period. `CreateActionMessage`, called repeatedly, ends the wait once
 * `CalcWaitTime` has passed, accumulates active time in `_totalTime` and asks the `AutoPlayer` for
 * the keys due by then. Typed, missed and pending strings are combined into `InputString`, and
 * string and position are resent only when they change. The static `_speed` table maps CPU levels
 * to speeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.garvilin.Common.App;
using com.garvilin.Common.Primitive;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.viewmodel;
using Xamarin.Forms.Internals;


namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// CPUプレイヤー
    /// </summary>
    public class PlayerCPU : Player
    {
        /// <summary>
        /// Fixed ID used as `PlayerID` in every message this class builds, so all CPU instances
        /// share it.
        /// </summary>
        public static string CPUID = "ffffffff-ffff-fffffffff-ffffffffffff";
        public static Color CPUColor = new Color(130, 130, 230);

        /// <summary>
        /// コンストラクター
        /// </summary>
        public PlayerCPU() : base()
        {
            Kind = PlayerKind.CPU;
            this.PlayerColor = CPUColor;
        }

        /// <summary>
        /// オーダー
        /// </summary>
        public override string Order
        {
            get
            {
                // Returns the same string as `CPUID`; the setter discards values, so `Order` is
                // constant.
                return "ffffffff-ffff-fffffffff-ffffffffffff";
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// プレイヤー入力文字列
        /// </summary>
        public override string InputString
        {
            get
            {
                //文字列を返却
                return this.TypedString + this.MissedString + this.ToTypeString;
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// 入力文字列位置
        /// </summary>
        public override int? Position
        {
            get
            {
                if (this.TypedString != null)
                {
                    // Position is the length of `TypedString`, or null while `TypedString` is
                    // null.
                    return this.TypedString.Length;
                }

                return null;
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// 入力速度
        /// </summary>
        private IAutoPlayer _autoPlayer;
        public IAutoPlayer AutoPlayer
        {
            get
            {
                return _autoPlayer;
            }
            set
            {
                _autoPlayer = value;
                // `Name` is computed from the `AutoPlayer` level, so replacing the `AutoPlayer`
                // raises the change notification for `Name`.
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 名前
        /// </summary>
        public override string Name
        {
            // Requires `AutoPlayer` to be set and its `Level` to be a valid index into
            // `LevelString`; otherwise reading `Name` throws.
            get
            {
                //レベルから返却
                return "CPU " + _autoPlayer.LevelString[_autoPlayer.Level];
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// 情報クリア
        /// </summary>
        public override void ClearInfo()
        {
            // Resets the wait flag, word timer, retire flag and accumulated time, and
            // reinitialises the `AutoPlayer` before the base reset.
            _inwaittime = false;
            _word_time = 0;
            _sendRetire = false;
            AutoPlayer.Init();
            _totalTime = 0;

            base.ClearInfo();
        }

        /// <summary>
        /// インプットメソッド読込み
        /// </summary>
        public override void InitInputMethod(
            InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard)
        {
            base.InitInputMethod(inputmethod, keyCustom, inputCustom, inputKeyboard);
            // Gives the `AutoPlayer` the same input method, customisations and keyboard, so its
            // simulated keys follow the same rules as the player's.
            AutoPlayer.SetInputMethod(inputmethod, keyCustom, inputCustom, inputKeyboard);
        }

        /// <summary>
        /// 問題設定
        /// </summary>
        /// <param name="language">言語</param>
        /// <param name="kanji">漢字</param>
        /// <param name="hira">かな</param>
        public override void SetWord(String language, String kanji, String hira)
        {
            base.SetWord(language, kanji, hira);
            AutoPlayer.SetWord(language, kanji, hira);
            // Clearing the last-sent values makes the next `CreateActionMessage` send
            // `InputString` and `Position` for the new word, even if they equal the previous
            // word's.
            InputStringOld = null;
            PositionOld = null;
        }

        /// <summary>
        /// 種類名取得
        /// </summary>
        /// <returns>種類名</returns>
        public override string GetKindName()
        {
            return "CPU";
        }

        /// <summary>
        /// 速度レベル変換（LevelからSpeed）
        /// </summary>
        private static int[] _speed = new int[] {
            5, 10, 20, 40, 60,          //0
            100, 150, 200, 250, 300,    //5
            350, 400, 450, 500, 550,    //10
            600, 650, 700, 750, 800,    //15
            850, 900, 950, 1000, 1100,  //20
            1200, 1300, 1400, 1500,     //25
        };

        // 開始
        private bool _inwaittime = false;
        /// <summary>
        /// Time at which `StartInput` ran; while `_inwaittime` is true, `CreateActionMessage`
        /// compares the time elapsed since then against `CalcWaitTime` before setting `StartTime`.
        /// </summary>
        private long _word_time = 0;
        public void StartInput()
        {
            _word_time = ApplicationBase.CurrentTime;
            _inwaittime = true;
            _totalTime = 0;
            // `_totalTime` restarts at zero, so the `AutoPlayer` measures keys from the start of
            // this word; `StartTime` is left for `CreateActionMessage` to set when the wait ends.
            AutoPlayer.StartInput(_current);
        }

        // 途中リタイヤ
        private bool _sendRetire = false;

        /// <summary>
        /// 問題回答取り消し
        /// </summary>
        public override void CancelWord()
        {
            base.CancelWord();
            // Zeroing both times stops `CreateActionMessage` from adding active time until a new
            // wait completes.
            StartTime = 0;
            EndTime = 0;
            AutoPlayer.CancelWord();
        }

        /// <summary>
        /// Sum of active time handed to `AutoPlayer.GetInput`; reset by `StartInput` and
        /// `ClearInfo`.
        /// </summary>
        private int _totalTime;

        /// <summary>
        /// メッセージ化
        /// </summary>
        /// <returns></returns>
        public override P2PMessagePlayerInfo CreatePlayerInfoMessage()
        {
            P2PMessagePlayerInfo info = new P2PMessagePlayerInfo()
            {
                PlayerID = PlayerCPU.CPUID,
                PlayerName = this.Name,
                PlayerColor = PlayerCPU.CPUColor,
                Handicap = (int)(this.Handicap * 10),
                Level = this.Level.ToRaw(),
                InputMethodName = this.CurrentInputMethod.Name,
                InputMethodAuthor = this.CurrentInputMethod.Author,
                InputMethodWeight = this.CurrentInputMethod.Weight,
            };

            byte[] bkc = new KeyCustomWriter().Write(this.CurrentInputMethod.KeyFilter, this.CurrentKeyCustom);
            info.KeyCustom = bkc;

            byte[] bc = new InputCustomWriter().Write(this.CurrentInputCustom);
            info.InputCustom = bc;

            info.InputKeyboardName = this.CurrentKeyboard.Name;
            info.InputKeyboardAuthor = this.CurrentKeyboard.Author;
            info.InputKeyboardVersion = this.CurrentKeyboard.Version;

            return info;
        }

        // 入力文字列 前回 
        public string InputStringOld { get; set; }

        // 入力文字列位置 前回 
        public int? PositionOld { get; set; }

        /// <summary>
        /// メッセージ化
        /// </summary>
        /// <returns></returns>
        public override P2PMessageAction CreateActionMessage()
        {
            if (com.garvilin.WeatherTyping.game.WeatherTypingApplication.Instance.GetGameMode() == com.garvilin.WeatherTyping.game.WeatherTypingApplication.GameMode.Replay)
            {
                // Replay mode produces no action message; callers receive null.
                return null;
            }

            P2PMessageAction action = new P2PMessageAction()
            {
                PlayerID = PlayerCPU.CPUID
            };

            action.Input = new List<int>();

            //バグ修正：リタイヤ送信漏れ
            if (IsRetired && !_sendRetire)
            {
                // The retire code is added at most once, guarded by `_sendRetire`, which
                // `ClearInfo` resets.
                action.Input.Add(67174807);
                _sendRetire = true;
            }
            long t = ApplicationBase.CurrentTime;
            if (_inwaittime)
            {
                //開始待時間確認
                if ((t - _word_time) > this.CalcWaitTime())
                {
                    // Once the wait exceeds `CalcWaitTime`, `StartTime` becomes now, which starts
                    // active-time counting below.
                    _inwaittime = false;
                    this.StartTime = t;
                }
            }

            long time = 0;
            long prevStart = StartTime;
            // Each call measures the interval since the previous call and moves `StartTime`
            // forward, so `StartTime` holds the previous tick.
            if (StartTime != 0)
            {
                time = t - StartTime;
                StartTime = t;
            }

            //アクティブ時間
            if (EndTime != 0)
            {
                // Removes the part of the interval after the word was accepted. For example, with
                // previous tick 1000, now 1050 and `EndTime` 1030, time is 50 - 20 = 30. With
                // `EndTime` 900, the whole interval is removed: 50 - (1050 - 1000) = 0.
                time -= (t - Math.Max(EndTime, prevStart));
            }

            //メッセージにする
            _totalTime += (int)time;
            var input = new List<(int Key, bool IsOk)>();
            // `GetInput` fills `input` with the keys due by `_totalTime`, each with a flag; a set
            // flag is sent as `Accept`.
            AutoPlayer.GetInput(_current, input, _totalTime);
            foreach (var x in input)
            {
                CommandItem.Result res = CommandItem.Result.Ok;

                if (x.IsOk == true)
                {
                    res = CommandItem.Result.Accept;
                    // An accepting key records `EndTime`, which later calls use to stop counting
                    // active time.
                    this.EndTime = ApplicationBase.CurrentTime;
                }

                // 65536 is 1 << 16, so the key sits in the low 16 bits with 1 above it, the same
                // layout `PlayerLocal` uses for command type and key. With the IM plugin, the
                // result is added in bits 24 and up.
                var code = 65536 + x.Key;
                if (com.garvilin.WeatherTyping.game.VersionWeatherTyping.InstanceApp.IMPlugin() == true)
                {
                    code += (int)res << 24;
                }

                action.Input.Add(code);
            }


            //インプットメソッドプラグインが有効な場合は、文字列を設定する
            action.InputString = null;
            action.Position = null;
            if (com.garvilin.WeatherTyping.game.VersionWeatherTyping.InstanceApp.IMPlugin() == true)
            {
                // `InputString` and `Position` are sent only when they differ from the last sent
                // values; a null value is sent but does not replace the remembered one.
                if (InputStringOld != InputString)
                {
                    action.InputString = InputString;
                    if (InputString != null)
                    {
                        InputStringOld = InputString;
                    }
                }

                if (PositionOld != Position)
                {
                    action.Position = Position;
                    if (Position != null)
                    {
                        PositionOld = Position;
                    }
                }
            }

            long frame = 0;
            // `TimeDelta` is the time since the previous frame tick and stays 0 while `FrameTime`
            // is 0.
            if (FrameTime != 0)
            {
                frame = t - FrameTime;
                FrameTime = t;
            }
            action.Frame = Frame;
            action.Time = (int)time;
            action.TimeDelta = (int)frame;
            action.Composite = 0;

            return action;
        }

        /// <summary>
        /// メッセージ化
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public override P2PMessageWord CreateWordMessage(Words.Word word)
        {
            P2PMessageWord msg = new P2PMessageWord()
            {
                PlayerID = PlayerCPU.CPUID,
                Language = word.Language,
                Kanji = word.Kanji,
                Hira = word.Hira
            };

            return msg;
        }

        public static int GetLevelFromSpeed(int speed)
        {
            //速度変換テーブルからレベル割出し
            if (_speed.Contains(speed))
            {
                // Returns the index of an exact match in `_speed`; any other speed gives 0. For
                // example, 300 gives 9 and 125 gives 0.
                return _speed.IndexOf(speed);
            }

            return 0;
        }

        public static int GetSpeedFromLevel(int level)
        {
            // `level` must be from 0 to 28, the indexes of `_speed`; for example, 9 gives 300.
            return _speed[level];
        }
    }
}
