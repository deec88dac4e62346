namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Japanese text already split into words, each word written "表記/よみ" (the text shown,
    /// a slash, then its reading in hiragana as typed), words separated by spaces, one sentence a
    /// line, e.g. "今日/きょう は 晴れ/はれ です". A word without a slash is shown and typed as
    /// written. Lines are split as EnglishAnalyzer does.
    /// </summary>
    public class JapaneseAnalyzer : EnglishAnalyzer
    {
        public override string First(string token)
        {
            int i = token.IndexOf('/');
            return i < 0 ? token : token.Substring(0, i);
        }

        public override string Second(string token)
        {
            int i = token.IndexOf('/');
            return i < 0 ? token : token.Substring(i + 1);
        }
    }
}
