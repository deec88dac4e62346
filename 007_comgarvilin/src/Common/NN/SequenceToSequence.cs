/*
 * Builds an encoder of an embedding layer followed by an LSTM layer and runs them as a chain:
 * Forward feeds each layer's output to the next, Backward passes gradients through them in
 * reverse. The weights live in the two inner layers; the encoder's own W, B, DW and DB lists stay
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace com.garvilin.Common.NN
{
    public class AttentionEncoder : IWeightedLayer
    {
        private Tensor _embedW;
        private Tensor _lstmWx;
        private Tensor _lstmWh;
        private Tensor _lstmB;
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        public IWeightedLayer[] WeightedLayers { get; set; }
        public AttentionEncoder(int vocab, int wordvec, int hidden, bool initParam)
        {
            _embedW = new Tensor(new int[] { vocab, wordvec });
            if (initParam)
                _embedW.FillRandom(0.01f);

            // Input weights are scaled by 1/sqrt(wordvec), e.g. wordvec 16 gives 0.25; the
            // 4*hidden columns hold the four LSTM gates; the bias is left as constructed.
            _lstmWx = new Tensor(new int[] { wordvec, 4 * hidden });
            if (initParam)
                _lstmWx.FillRandom(1 / (float)Math.Sqrt(wordvec));

            _lstmWh = new Tensor(new int[] { hidden, 4 * hidden });
            if (initParam)
                _lstmWh.FillRandom(1 / (float)Math.Sqrt(hidden));

            _lstmB = new Tensor(new int[] { 4 * hidden });

            
            WeightedLayers = new IWeightedLayer[] {
                new TimeEmbedding (_embedW),
                new TimeLSTM (_lstmWx, _lstmWh, _lstmB, stateful:false)
            };
        }
        public void Reset() { }
        public Tensor Forward(Tensor x)
        {
            foreach (IWeightedLayer layer in WeightedLayers)
                x = layer.Forward(x);
            return x;
        }
        public Tensor Backward(Tensor dout)
        {
            // Reverse is the LINQ extension on the array; the returned value comes from
            // TimeEmbedding.Backward, which returns null.
            foreach (IWeightedLayer layer in WeightedLayers.Reverse())
                dout = layer.Backward(dout);
            return dout;
        }
    }
}
