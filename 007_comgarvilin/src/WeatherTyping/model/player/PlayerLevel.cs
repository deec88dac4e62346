/*
 * Represents a player level in tenths derived from total points, with one unit per 1000 points,
 * shown as a decimal. `CalcLevel` picks the highest `TotalPoint` among history results that are
 * eligible for the network ranking and were played with the given input method.
 */
using System;
using System.Linq;

using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// プレイヤーレベル
    /// </summary>
    public class PlayerLevel
    {
        private int _level;

        public PlayerLevel()
        {
        }

        public void FromTotalPoint(int totalPoint)
        {
            // Integer division drops the remainder: 23456 points give level 23.
            _level = totalPoint / 1000;            
        }

        public string DisplayString
        {
            get 
            {
                // Shows the level in tenths: 23 displays as "2.3" and 5 as "0.5".
                return string.Format("{0}.{1}", _level / 10, _level % 10);

            }
                 
        }

        public int ToRaw()
        {
            return _level;
        }

        public void FromRaw(int raw)
        {
            _level = raw;
        }

        public static PlayerLevel CalcLevel(History history, InputMethod inputMethod)
        {
            PlayerLevel level = new PlayerLevel();

            //プレイヤー名、インプットメソッド名で検索         
            var totalPoints = history.Results.Cast<HistoryItem>().Where(
                (result) => History.IsEntryNetworkRanking(result.WordAuthor, result.WordName) == true &&
                result.LocalScore != null &&
                result.LocalScore.InputMethodName.Equals(inputMethod.Name, StringComparison.CurrentCultureIgnoreCase) &&
                result.LocalScore.InputMethodAuthor.Equals(inputMethod.Author, StringComparison.CurrentCultureIgnoreCase)).
                OrderByDescending(result => result.LocalScore.TotalPoint).
                Select(result => result.LocalScore.TotalPoint);

            // Name and author match case-insensitively under the current culture; with no matching
            // result the level stays 0.
            if (totalPoints.Count() > 0)
            {
                level.FromTotalPoint(totalPoints.First());
            }

            return level;

        }
    }
}
