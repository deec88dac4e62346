using System;
using System.IO;
using System.Linq;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Word language model: TimeEmbedding, a stateful TimeLSTM and TimeAffine score every word of
    /// the vocabulary as the next word at each step of an (n, t) tensor of word ids, and
    /// TimeSoftmaxWithLoss gives the loss against the ids that follow. The LSTM state carries
    /// over from one Predict to the next until Reset.
    /// </summary>
    public class RNNLM1 : INeuralNetwork
    {
        private ILastLayer _lastLayer;

        public IWeightedLayer[] WeightedLayers { get; set; }
        public float LastLoss { get; private set; }

        /// <summary>
        /// Without init the parameters stay zero until Load replaces them.
        /// </summary>
        public void Init(int vocab, int wordvec, int hidden, bool init)
        {
            var embedW = new Tensor(vocab, wordvec);
            var lstmWx = new Tensor(wordvec, 4 * hidden);
            var lstmWh = new Tensor(hidden, 4 * hidden);
            var lstmB = new Tensor(4 * hidden);
            var affineW = new Tensor(hidden, vocab);
            var affineB = new Tensor(vocab);
            if (init)
            {
                embedW.FillRandom(0.01f);
                lstmWx.FillRandom(1f / (float)Math.Sqrt(wordvec));
                lstmWh.FillRandom(1f / (float)Math.Sqrt(hidden));
                affineW.FillRandom(1f / (float)Math.Sqrt(hidden));
            }

            WeightedLayers = new IWeightedLayer[]
            {
                new TimeEmbedding(embedW),
                new TimeLSTM(lstmWx, lstmWh, lstmB, true),
                new TimeAffine(affineW, affineB)
            };
            _lastLayer = new TimeSoftmaxWithLoss();
        }

        public void Reset()
        {
            foreach (var l in WeightedLayers) l.Reset();
        }

        /// <summary>
        /// Scores (n, t, vocab) for the word ids x (n, t).
        /// </summary>
        public Tensor Predict(Tensor x)
        {
            foreach (var l in WeightedLayers) x = l.Forward(x);
            return x;
        }

        public float Loss(Tensor x, Tensor t)
        {
            return _lastLayer.Forward(Predict(x), t);
        }

        /// <summary>
        /// Runs Loss, which sets LastLoss, and back; returns the layers' own DW and DB lists.
        /// </summary>
        public (Tensor[][] weight, Tensor[][] bias) Gradient(Tensor x, Tensor t)
        {
            LastLoss = Loss(x, t);
            var dout = _lastLayer.Backward();
            foreach (var l in WeightedLayers.Reverse()) dout = l.Backward(dout);
            return (WeightedLayers.Select(l => l.DW.ToArray()).ToArray(), WeightedLayers.Select(l => l.DB.ToArray()).ToArray());
        }

        /// <summary>
        /// Per layer B, then W; the gradients are not kept.
        /// </summary>
        public void Save(BinaryWriter stream)
        {
            foreach (var l in WeightedLayers)
            {
                foreach (var t in l.B) t.Write(stream);
                foreach (var t in l.W) t.Write(stream);
            }
        }

        public void Load(BinaryReader stream)
        {
            foreach (var l in WeightedLayers)
            {
                foreach (var t in l.B) t.Load(stream);
                foreach (var t in l.W) t.Load(stream);
            }
        }
    }
}
