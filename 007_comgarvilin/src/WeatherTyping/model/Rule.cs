/*
 * Holds the match settings carried in the GameInfo message: which word list to use, how the
 * overall winner is decided, the word count, accuracy limits and wait time, with defaults set in
 * the constructor.
 */
#nullable enable
using com.garvilin.Common;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.word;

namespace com.garvilin.WeatherTyping.model
{
    public class Rule
    {
        public string? WordName { get; set; }
        public string? WordAuthor { get; set; }
        public string? WordLanguage { get; set; }
        public enum WinAllType {
            TotalPoint
            , Word
        }
        public WinAllType WinAll { get; set; }
        public int Words { get; set; }
        public int AccuracyLimitTotal { get; set; }
        public int AccuracyLimitWord { get; set; }
        public int WaitTime { get; set; }

        public Rule()
        {
            WinAll = WinAllType.TotalPoint;
            // A new rule starts at 30 words with the winner decided by total points.
            Words = 30;

            // V3で入ったけど、V1.0.1.0Beta-03u 以降でうまく動いていなくうまく直せないので無効化
            AccuracyLimitTotal = 0;
            AccuracyLimitWord = 0;

            WaitTime = 500;


        }

        public override string ToString()
        {
            // The log labels AccuracyLimitType and AccuracyLimitValue print AccuracyLimitTotal and
            // AccuracyLimitWord.
            return "WordName:" + WordName
                + " WordAuthor:" + WordAuthor
                + " WordLanguage:" + WordLanguage
                + " WinAll:" + WinAll.ToString()
                + " Words:" + Words.ToString() 
                + " AccuracyLimitType:" + AccuracyLimitTotal.ToString()
                + " AccuracyLimitValue:" + AccuracyLimitWord.ToString()
                + " WaitTime:" + WaitTime.ToString();
        }
    }
}
