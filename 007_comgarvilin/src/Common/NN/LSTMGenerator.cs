/*
 * Generates a word sequence by sampling a language model one token at a time, feeding each sampled
 * word back as the next input, with the end word's probability scaled by a factor that changes
 * geometrically each step; kept IDs become two joined strings through the analyzer.
 */
namespace com.garvilin.Common.NN {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LSTMGenerator : IGenerator
    {
        private PTBLoader _loader;
        private RNNLM1 _network;

        public ValueTuple<string, string> Generate(IAnalyzer analyzer, INeuralNetwork network, ILoader loader, List<string> skip, string start, string end, int max, string separator, float endRate)
        {
            _network = (RNNLM1)network;
            _loader = (PTBLoader)loader;
            var skipIds = skip.Select(skipWord => _loader.Word2ID[skipWord]);
            var words = new List<int>();

            var prevWord = _loader.Word2ID[start];
            var endWord = _loader.Word2ID[end];

            var x = new Tensor(1, 1);

            _network.Reset();

            // Multiplier on the end word's probability: 1 on the first step, then times endRate
            // each step, so endRate 0.5 gives 0.5 on the second step and 0.25 on the third.
            float endProp = 1;

            while (words.Count() < max) {
                x.GetRaw().Item1[0] = prevWord;
                var s = MathUtil.Softmax1(_network.Predict(x).Sub((0, 0), (0, 0), (-1, -1)));
                var y = s.GetRaw();
                var end1 = y.Item1[endWord];
                float prop = end1 * endProp;
                endProp *= endRate;
                y.Item1[endWord] = prop;
                // Shifts every entry by the change divided by vocabulary size minus one; e.g. end1
                // 0.3 scaled to 0.15 over 4 entries adds 0.05 to each.
                s -= (prop - end1) / (s.Shape[0] - 1);
                prevWord = MathUtil.Choose(s);

                // An end word drawn before any word is kept is ignored; end and skipped words do
                // not count toward max.
                if (prevWord == endWord) {
                    if (words.Count() != 0) {
                        break;
                    }
                }
                else if (!skipIds.Contains(prevWord)) {
                    words.Add(prevWord);
                }
            }

            return new ValueTuple<string, string>(string.Join(separator, words.Select(word => analyzer.First(_loader.ID2Word[word]))), string.Join(separator, words.Select(word => analyzer.Second(_loader.ID2Word[word]))));
        }
    }
}
