using System.Text;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// Conversions between the forms of Japanese characters.
    /// </summary>
    public static class JapaneseHelper
    {
        /// <summary>
        /// Hiragana (ぁ to ゖ, ゝ, ゞ) become the katakana at the same place; other characters are kept.
        /// </summary>
        public static string Hira2Kana(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                sb.Append((c >= '\u3041' && c <= '\u3096') || c == '\u309d' || c == '\u309e' ? (char)(c + 0x60) : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Katakana (ァ to ヶ, ヽ, ヾ) become the hiragana at the same place; other characters are kept.
        /// </summary>
        public static string Kana2Hira(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                sb.Append((c >= '\u30a1' && c <= '\u30f6') || c == '\u30fd' || c == '\u30fe' ? (char)(c - 0x60) : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Full-width ASCII letters, digits and signs (！ to ～) and the ideographic space become their
        /// ASCII forms; kana and other characters are kept.
        /// </summary>
        public static string Zenkaku2Hankaku(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c >= '\uff01' && c <= '\uff5e')
                {
                    sb.Append((char)(c - 0xfee0));
                }
                else if (c == '\u3000')
                {
                    sb.Append(' ');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
