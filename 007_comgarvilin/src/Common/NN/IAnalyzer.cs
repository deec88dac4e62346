using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Splits a text into tokens, with "&lt;eos&gt;" at each line end. First gives the text a
    /// token shows, Second the characters typed for it.
    /// </summary>
    public interface IAnalyzer
    {
        List<string> Analyze(string text);
        string First(string token);
        string Second(string token);
    }
}
