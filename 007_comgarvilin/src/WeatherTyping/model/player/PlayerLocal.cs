/*
 * Represents the player on this device. Typing-state and timing properties forward to the owned
 * `PlayerPrePlayer`, falling back to empty, false or 0 when it is null. Key commands collected
 * through `InputCommand` are packed and emptied by `CreateActionMessage`, while
 * `CreatePreActionMessage` reports only composition state that changed since its last call.
 * `SetWord` resets the remembered strings and positions, so both message kinds resend them for a
 * new word.
 */
using System;
using System.Collections.Generic;

using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.Common.App;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// ローカルプレイヤー
    /// </summary>
    public class PlayerLocal : Player
    {
        // 入力データ
        private List<ExecCommand> _inputdata = new List<ExecCommand>();

        /// <summary>
        /// Created in the constructor and set only privately, so the forwarding properties below
        /// reach it.
        /// </summary>
        public PlayerPrePlayer PrePlayer
        {
            get;
            private set;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public PlayerLocal() : base()
        {
            //システム定数から取得
            Kind = PlayerKind.Local;

            //PrePlayer情報
            this.PrePlayer = new PlayerPrePlayer();
        }

        /// <summary>
        /// オーダー
        /// </summary>
        public override string Order
        {
            get
            {
                //空文字
                return "";
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// プレイヤー入力文字列
        /// </summary>
        public override string TypedString
        {
            get
            {
                // The string state is stored in `PrePlayer`; without a `PrePlayer`, reads give an
                // empty string and writes are dropped.
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.TypedString;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.TypedString = value;
                }
            }
        }

        /// <summary>
        /// ミスタイプされた入力文字列
        /// </summary>
        public override string MissedString
        {
            get
            {
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.MissedString;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.MissedString = value;
                }
            }
        }

        /// <summary>
        /// 未タイプの入力文字列
        /// </summary>
        public override string ToTypeString
        {
            get
            {
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.ToTypeString;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.ToTypeString = value;
                }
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
        /// ミスタイプ状態
        /// </summary>
        public override bool IsMiss
        {
            get
            {
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.IsMiss;
                }

                return false;
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.IsMiss = value;
                }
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
        /// 開始時刻
        /// </summary>
        public override long StartTime
        {
            get
            {
                // Times read 0 without a `PrePlayer`, and a `StartTime` of 0 means
                // `CreateActionMessage` counts no active time.
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.StartTime;
                }

                return 0;
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.StartTime = value;
                }
            }
        }

        /// <summary>
        /// 終了時刻
        /// </summary>
        public override long EndTime
        {
            get
            {
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.EndTime;
                }

                return 0;
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.EndTime = value;
                }
            }
        }

        /// <summary>
        /// 前フレーム時刻
        /// </summary>
        public override long FrameTime
        {
            get
            {
                if (this.PrePlayer != null)
                {
                    return this.PrePlayer.FrameTime;
                }

                return 0;
            }
            set
            {
                if (this.PrePlayer != null)
                {
                    this.PrePlayer.FrameTime = value;
                }
            }
        }

        /// <summary>
        /// 種類名取得
        /// </summary>
        /// <returns>種類名</returns>
        public override string GetKindName()
        {
            //未定義
            return "Local Player";
        }


        /// <summary>
        /// 入力情報通知
        /// </summary>
        /// <param name="command">入力コマンド</param>
        public void InputCommand(ExecCommand command)
        {
            // Commands accumulate until the next `CreateActionMessage` or `CancelWord` empties the
            // list.
            this._inputdata.Add(command);
        }

        /// <summary>
        /// The Pre fields remember what `CreatePreActionMessage` last sent and the Old fields what
        /// `CreateActionMessage` last sent, so each message kind detects changes on its own.
        /// </summary>
        public bool IsMissPre { get; set; }

        public string InputStringPre { get; set; }

        public string InputStringOld { get; set; }

        public int? PositionPre { get; set; }

        public int? PositionOld { get; set; }

        /// <summary>
        /// 入力情報作成
        /// </summary>
        /// <returns>通信情報</returns>
        public override P2PMessageAction CreateActionMessage()
        {
            P2PMessageAction action = new P2PMessageAction()
            {
                PlayerID = this.ID
            };

            action.Frame = Frame;

            //アクティブ時間
            long time = 0;
            long t = ApplicationBase.CurrentTime;
            // Active time since the previous call runs from `StartTime` to now. `StartTime` then
            // moves to `EndTime` if the word was finished, otherwise to now.
            if (this.StartTime != 0)
            {
                time = t - this.StartTime;
                this.StartTime = (this.EndTime != 0) ? this.EndTime : t;
            }
            // Time after `EndTime` is removed. For example, with `StartTime` 1000, now 1050 and
            // `EndTime` 1030, time is 50 - 20 = 30 and `StartTime` becomes 1030. A later call at
            // 1100 gives 70 - 70 = 0, so nothing is counted once the word ends.
            if (this.EndTime != 0)
            {
                time -= (t - this.EndTime);
            }
            action.Time = (int)time;

            //0.02経過時間
            time = 0;
            // The frame delta is measured from the previous call and stays 0 while `FrameTime` is
            // 0.
            if (this.FrameTime != 0)
            {
                time = t - this.FrameTime;
                this.FrameTime = t;
            }
            action.TimeDelta = (short)time;

            //コンポジション中の補正キー入力数
            action.Composite = 0;


            //入力情報をメッセージにする
            action.Input = new List<int>();
            int i;
            int input;
            for (i = 0; i < this._inputdata.Count; i++)
            {
                // Packs each command as `Type` in bits 16 and up plus `Key` in the low bits; for
                // example, type 1 and key 65 give 65601. With the IM plugin, `Result` is added in
                // bits 24 and up.
                input = (int)(_inputdata[i].Type) << 16;
                input += _inputdata[i].Key;
                if (VersionWeatherTyping.InstanceApp.IMPlugin() == true)
                {
                    input += ((int)_inputdata[i].Result) << 24;
                }
                action.Input.Add(input);
            }

            //インプットメソッドプラグインが有効な場合は、文字列を設定する
            action.InputString = null;
            action.Position = null;
            if (VersionWeatherTyping.InstanceApp.IMPlugin() == true)
            {
                // Only changes since the last action message are sent; a null string or position
                // is sent but does not replace the remembered value.
                if (this.InputStringOld != this.InputString)
                {
                    action.InputString = this.InputString;
                    if (this.InputString != null)
                    {
                        this.InputStringOld = this.InputString;
                    }
                }
                if (this.PositionOld != this.Position)
                {
                    action.Position = this.Position;
                    if (this.Position != null)
                    {
                        this.PositionOld = this.Position;
                    }
                }
            }


            //入力情報消去
            this._inputdata.Clear();

            //メッセージを返却
            return action;
        }

        /// <summary>
        /// 入力情報作成
        /// </summary>
        /// <returns>通信情報</returns>
        public P2PMessagePreAction CreatePreActionMessage()
        {
            P2PMessagePreAction action = new P2PMessagePreAction()
            {
                PlayerID = this.ID
            };

            // Each field stays null unless it changed since the previous pre-action message.
            action.IsMiss = null;
            action.InputString = null;
            action.Position = null;
            bool isEntry = false;

            if (this.IsMissPre != this.IsMiss)
            {
                action.IsMiss = this.IsMiss;
                // Unlike the string and position, `IsMiss` is always remembered once sent, since a
                // bool can't be null.
                this.IsMissPre = this.IsMiss;
                isEntry = true;
            }

            if (this.InputStringPre != this.InputString)
            {
                action.InputString = this.InputString;
                if (this.InputString != null)
                {
                    this.InputStringPre = this.InputString;
                }
                isEntry = true;
            }

            if (this.PositionPre != this.Position)
            {
                action.Position = this.Position;
                if (this.Position != null)
                {
                    this.PositionPre = this.Position;
                }
                isEntry = true;
            }

            if (isEntry == false)
            {
                // Returns null when nothing changed, so there is nothing to send.
                return null;
            }

            //メッセージを返却
            return action;
        }

        /// <summary>
        /// 問題回答取り消し
        /// </summary>
        public override void CancelWord()
        {
            base.CancelWord();

            //入力情報消去
            LogWriter.Instance.Out("m_inputdata [" + _inputdata.Count.ToString() + "] discarded", LogWriter.LogLevel.Debug);
            // Buffered commands for the cancelled word are dropped without being sent, and zeroed
            // times stop active-time counting.
            this._inputdata.Clear();

            //開始・終了時間リセット
            this.StartTime = 0;
            this.EndTime = 0;
        }

        /// <summary>
        /// メッセージ化
        /// </summary>
        /// <returns></returns>
        public override P2PMessageWord CreateWordMessage(Words.Word word)
        {
            P2PMessageWord msg = new P2PMessageWord()
            {
                PlayerID = this.ID,
                Language = word.Language,
                Kanji = word.Kanji,
                Hira = word.Hira
            };

            return msg;
        }

        /// <summary>
        /// メッセージ化
        /// </summary>
        /// <returns></returns>
        public override P2PMessagePlayerInfo CreatePlayerInfoMessage()
        {
            // `Handicap` is multiplied by ten and cast to int for the message; the key and input
            // customisations are serialised to byte arrays.
            P2PMessagePlayerInfo info = new P2PMessagePlayerInfo()
            {
                PlayerID = this.ID,
                PlayerName = this.Name,
                PlayerColor = this.PlayerColor,
                Handicap = (int)(this.Handicap * 10),
                Level = this.Level.ToRaw(),
                InputMethodName = this.CurrentInputMethod.Name,
                InputMethodAuthor = this.CurrentInputMethod.Author,
                InputMethodVersion = this.CurrentInputMethod.Version,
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

        /// <summary>
        /// ワード情報設定
        /// </summary>
        /// <param name="language">言語</param>
        /// <param name="kanji">漢字</param>
        /// <param name="hira">ひらがな</param>
        public override void SetWord(String language, String kanji, String hira)
        {
            base.SetWord(language, kanji, hira);

            // Clearing both Old and Pre values makes the first action and pre-action messages of
            // the new word carry `InputString` and `Position`.
            this.InputStringOld = null;
            this.PositionOld = null;
            this.InputStringPre = null;
            this.PositionPre = null;
        }
    }
}
