using System.IO;
using System.Linq;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Sequence to sequence with attention: AttentionEncoder reads the input ids, AttentionDecoder
    /// writes the output ids while attending over the encoder states, TimeSoftmaxWithLoss gives
    /// the loss. WeightedLayers are the encoder's layers, then the decoder's.
    /// </summary>
    public class Seq2Seq : INeuralNetwork
    {
        private AttentionEncoder _encoder;
        private AttentionDecoder _decoder;
        private ILastLayer _lastLayer;

        public IWeightedLayer[] WeightedLayers { get; set; }
        public float LastLoss { get; private set; }

        public void Init(int vocab, int wordvec, int hidden, bool init)
        {
            _encoder = new AttentionEncoder(vocab, wordvec, hidden, init);
            _decoder = new AttentionDecoder(vocab, wordvec, hidden, init);
            _lastLayer = new TimeSoftmaxWithLoss();
            WeightedLayers = _encoder.WeightedLayers.Concat(_decoder.WeightedLayers).ToArray();
        }

        /// <summary>
        /// xs (n, t) are the input ids and ts (n, u) the output ids after the start id: the decoder
        /// reads ts without its last id and is scored against ts without its first.
        /// </summary>
        public float Loss(Tensor xs, Tensor ts)
        {
            int u = ts.Shape[1];
            _decoder.HS = _encoder.Forward(xs);
            var score = _decoder.Forward(ts.Sub((-1, -1), (-1, u - 2)));
            return _lastLayer.Forward(score, ts.Sub((-1, -1), (1, -1)));
        }

        public (Tensor[][] weight, Tensor[][] bias) Gradient(Tensor xs, Tensor ts)
        {
            LastLoss = Loss(xs, ts);
            var dout = _decoder.Backward(_lastLayer.Backward());
            _encoder.Backward(dout);
            return (WeightedLayers.Select(l => l.DW.ToArray()).ToArray(), WeightedLayers.Select(l => l.DB.ToArray()).ToArray());
        }

        /// <summary>
        /// Greedy decoding of size ids after the start id for one input sequence x.
        /// </summary>
        public Tensor Generate(Tensor x, int start, int size)
        {
            var hs = _encoder.Forward(x.Reshape(1, x.Size[0]));
            return _decoder.Generate(hs, start, size);
        }

        /// <summary>
        /// Per layer B, then W, as RNNLM1.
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
