/*
 * Derives a player level from history. CalcLevel filters the history down to ranking-eligible
 * results made with a given input method, then takes the best total score and converts it to a
 * stored tenths-of-a-level value. ToRaw and FromRaw move that stored value in and out unchanged.
 * DisplayString formats it as whole.tenth.
 */
using System;
using System.Linq;

namespace com.garvilin.WeatherTyping.model {
    /// <summary>
    /// プレイヤーレベルを扱います。
    /// </summary>
    public class PlayerLevel {
        /// <summary>
        /// レベル*10を実際に格納している。
        /// 総得点から直接求められるので、これは計算値
        /// </summary>
        private int _level = 0;

        public PlayerLevel() {
        }

        /// <summary>
        /// 総得点から、レベルを求めます。
        /// 10000点を1レベルとする。
        /// </summary>
        /// <param name="totalPoint"></param>
        public void FromTotalPoint(int totalPoint) {
            // 1000 points is one tenth of a level, matching the 10000 per level in the summary.
            // For example, 34567 / 1000 = 34, which displays as "3.4". Integer division drops the
            // remainder.
            this._level = totalPoint / 1000;
        }

        /// <summary>
        /// レベルを%d.%dの形式で表示します。
        /// レベル1～9は、"0.1"～"0.9"の形になる。
        /// レベル10～19は"1.0"～"1.9"となる。
        /// レベル30なら、"3.0"になる。
        /// </summary>
        public string DisplayString {
            get {
                // For a stored 34: 34 / 10 = 3 and 34 % 10 = 4, giving "3.4". A stored 7 gives
                // "0.7".
                return string.Format("{0}.{1}", this._level / 10, this._level % 10);
            }
        }

        /// <summary>
        /// 生データに変換します
        /// </summary>
        /// <returns></returns>
        public int ToRaw() {
            return _level;
        }

        /// <summary>
        /// 生データから、変換します
        /// </summary>
        /// <param name="raw"></param>
        public void FromRaw(int raw) {
            // The value is stored as given, with no range check. It must already be in the tenths
            // form.
            this._level = raw;
        }

        /// <summary>
        /// プレイヤーのレベルを算出します。
        /// </summary>
        /// <param name="history"></param>
        /// <param name="inputMethod"></param>
        /// <returns></returns>
        public static PlayerLevel CalcLevel(History history, com.garvilin.WeatherTyping.input.InputMethod inputMethod) {
            PlayerLevel level = new PlayerLevel();
            // Results are kept only if the word counts for network ranking, a local score exists,
            // and the score's input-method name and author both match, ignoring case. Totals are
            // then sorted highest first.
            var scores = from result in history.Results.Cast<HistoryItem>()
                         where History.IsEntryNetworkRanking(result.WordAuthor, result.WordName)
                               && result.LocalScore != null
                               && result.LocalScore.InputMethodName.Equals(inputMethod.Name, StringComparison.InvariantCultureIgnoreCase)
                               && result.LocalScore.InputMethodAuthor.Equals(inputMethod.Author, StringComparison.InvariantCultureIgnoreCase)
                         orderby result.LocalScore.TotalPoint descending
                         select result.LocalScore.TotalPoint;

            // If no result passes the filter, the level stays 0 and displays as "0.0". Otherwise
            // only the single best total counts.
            if (scores.Count() > 0) {
                level.FromTotalPoint(scores.First());
            }

            return level;
        }
    }
}
