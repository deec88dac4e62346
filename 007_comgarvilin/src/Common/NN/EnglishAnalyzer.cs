using System;
using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Text of one sentence a line, its words separated by white space (as the Penn Treebank
    /// text): gives the words of each line, then "&lt;eos&gt;"; blank lines are skipped. A word is
    /// shown and typed as written.
    /// </summary>
    public class EnglishAnalyzer : IAnalyzer
    {
        private static readonly char[] _space = { ' ', '\t', '\r', '\u3000' };

        public List<string> Analyze(string text)
        {
            var result = new List<string>();
            foreach (var line in text.Split('\n'))
            {
                var words = line.Split(_space, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                result.AddRange(words);
                result.Add("<eos>");
            }
            return result;
        }

        public virtual string First(string token)
        {
            return token;
        }

        public virtual string Second(string token)
        {
            return token;
        }
    }
}
