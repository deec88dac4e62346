/*
 * Tracks an IME composition for the local player. `SetComposite`, called with the current
 * composition text, checks it against the last accepted text and feeds each character through the
 * input method's key filter and the input automaton, starting at `_current`. It counts the matched
 * characters in `CompositeCorrect` and reports whether the word completed or the composition
 * should be committed. A commit is requested when the text grows by more than one character, or
 * when the next character to type switches between kana and other characters.
 */
using com.garvilin.Common.App;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// プリプレイヤー
    /// </summary>
    public class PlayerPrePlayer : Player
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public PlayerPrePlayer() :
            base()
        {
            //システム定数から取得
            if (VersionWeatherTyping.InstanceApp.IMPlugin() == true)
            {
                // `Kind` is `PrePlayer` only with the IM plugin; otherwise it stays as the base
                // constructor left it.
                Kind = PlayerKind.PrePlayer;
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
        /// コンポジション文字設定
        /// </summary>
        /// <param name="text">コンポジション文字列</param>
        /// <param name="complete">文字列入力結果完了</param>
        /// <param name="commit">コミットフラグ</param>
        public void SetComposite(string text, out bool complete, out bool commit)
        {
            complete = false;
            commit = false;

            // Calls on the same instance run one at a time under this lock, so composition fields
            // are not updated concurrently.
            lock (this)
            {
                //処理ルール
                //  符号系にてコンポジションクリア要求が発生した場合にクリアする(ローカルで判断する仕組みに変更)
                //  以下、符号系・・・窓、！、？、ー（）、全角英数字
                //  ex) "a + text:"th"（ペースト）=>送信データ"a"、commitフラグON  Note:通知クリア b軌跡解析にて選択一致したと判断（５回「あ」打つと">"出力）

                // 空文字の場合は補正を行わない
                if (text == "")
                {
                    //処理結果の破棄
                    this.CompositeCorrect = 0;
                    // Empty text resets the correction count and last composition without
                    // requesting a commit.
                    this.CompositeString = "";
                    this._lastComposing = "";
                    this.UpdateDisplayString();
                    LogWriter.Instance.Out("SetComposite: empty", LogWriter.LogLevel.Debug);
                    return;
                }
                if (_lastComposing == text)
                {
                    // Repeating the last accepted text changes nothing and reports neither
                    // completion nor commit.
                    return;
                }
                // 補正通知クリア要求の通知の為 10/01/06修正 WT4仕様変更        
                if (AllowComposite(this.CompositeString, text) == false)
                {
                    // 空行通知不可の為、空行が複数通知された場合は破棄
                    if (this._cleared == true)
                    {
                        // After a commit was already requested at a kana boundary, a rejected text
                        // is ignored, so the commit is not requested twice.
                        return;
                    }
                    //処理結果の破棄
                    this.CompositeCorrect = 0;
                    this.CompositeString = "";
                    this._lastComposing = "";
                    // Text grown by more than one character discards the composition and asks the
                    // caller to commit.
                    commit = true;
                    this.UpdateDisplayString();
                    LogWriter.Instance.Out("SetComposite: not allowed", LogWriter.LogLevel.Debug);
                    return;
                }
                if (this._cleared == true)
                {
                    this._cleared = false;
                }
                this._lastComposing = text;

                //未入力状態 開始時刻設定
                if ((text != "") && (this.StartTime == 0))
                {
                    // The first non-empty composition starts the timer.
                    this.StartTime = ApplicationBase.CurrentTime;
                }
                this.CompositeString = text;
                InputAutomaton _input = _current;

                //解析処理
                this.CompositeCorrect = 0;
                for (int i = 0; i < CompositeString.Length; i++)
                {
                    char c = CompositeString[i];

                    bool state = false;
                    System.Collections.Generic.List<int> list = this.CurrentInputMethod.KeyFilter.Convert(c, true, ApplicationBase.CurrentTime, this.CurrentKeyCustom);
                    // Each character is converted to key codes and only the first code is fed to
                    // the automaton. A rejected character stops the scan, and reaching an
                    // accepting state sets `complete` without counting that character.
                    _input = _input.Input(list[0], ref state, null);
                    if (state == false)
                    {
                        break;
                    }
                    IsMiss = false;
                    if (_input.IsAccept() == true)
                    {
                        complete = true;
                        break;
                    }

                    //入力成功数
                    this.CompositeCorrect++;
                }
                this.UpdateDisplayString();

                //commitフラグ設定
                string composedstring = "";
                int tosendnum = 0;
                this.GetString(ref composedstring, ref tosendnum);

                //未完かつ補正が発生していれば　かつ全て入力中？
                if (complete == false && (this.CompositeCorrect + tosendnum) != 0 && this.CompositeString.Length == CompositeCorrect)
                {
                    // When every composed character matched and the word is unfinished, this
                    // compares the last matched character with the next one in the composed
                    // string. A switch between kana and other characters requests a commit and
                    // sets `_cleared`.
                    char c0 = composedstring[this.CompositeCorrect + tosendnum - 1];
                    char c1 = composedstring[this.CompositeCorrect + tosendnum];
                    if (this.isSpecial(c0) != this.isSpecial(c1))
                    {
                        commit = true;
                        this._cleared = true;
                        LogWriter.Instance.Out("SetComposite: sign", LogWriter.LogLevel.Debug);
                    }
                }
            }
        }

        private bool AllowComposite(string before, string after)
        {
            //unicode特殊文字1つは許可        
            if ((after.Length - before.Length) <= 1)
            {
                // Allows growth of at most one character and any shrink: "あい" to "あいう" passes, and
                // "あ" to "あいう" fails.
                return true;
            }
            else
            {
                LogWriter.Instance.Out("Not Allowed:[" + before + "]->[" + after + "]", LogWriter.LogLevel.Debug);
            }
            return false;
        }

        /// <summary>
        /// Set when a commit is requested at a kana boundary; it suppresses the commit for
        /// following rejected texts until an allowed text arrives.
        /// </summary>
        private bool _cleared = false;
        private string _lastComposing = "";

        private bool isSpecial(char c)
        {
            // Returns false only for U+3041 to U+30FA, the hiragana and katakana range, and
            // U+30FC, the prolonged sound mark. Every other character, letters and digits
            // included, counts as special.
            if (c >= 0x3041 && c <= 0x30fa)
            {
                return false;
            }
            if (c == 0x30fc)
            {
                return false;
            }
            if ((c >= '0') && (c <= '9'))
            {
                return true;
            }
            if ((c >= 'A') && (c <= 'Z'))
            {
                return true;
            }
            if ((c >= 'a') && (c <= 'z'))
            {
                return true;
            }
            return true;
        }
    }
}
