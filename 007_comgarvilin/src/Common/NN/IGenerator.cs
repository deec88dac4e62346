using System;
using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Generates a token sequence from a trained network, from the token start until the token
    /// end or max tokens, leaving out the tokens in skip; returns the joined First and Second
    /// texts of the tokens.
    /// </summary>
    public interface IGenerator
    {
        ValueTuple<string, string> Generate(IAnalyzer analyzer, INeuralNetwork network, ILoader loader, List<string> skip, string start, string end, int max, string separator, float endRate);
    }
}
