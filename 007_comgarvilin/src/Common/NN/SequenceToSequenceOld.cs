/*
 * Holds an attention decoder and a second encoder built from the same time-step layers.
 * AttentionDecoder starts its LSTM from the encoder's last hidden state and lets TimeAttention
 * weigh the encoder states HS against each LSTM output. It scores the vocabulary from the
 * attention context joined with the LSTM output, and its Backward returns a gradient for every
 * encoder step. PeakyEncoder runs an embedding and a non-stateful LSTM, passes on only the last
 * hidden state, and on Backward puts the incoming gradient at that last step. HS must be set
 * before Forward, and Backward uses what the preceding Forward left in the layers and fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace com.garvilin.Common.NN
{
    public class AttentionDecoder : IWeightedLayer
    {
        private Tensor _embedW;
        private Tensor _lstmWx;
        private Tensor _lstmWh;
        private Tensor _lstmB;
        private Tensor _affineW;
        private Tensor _affineB;
        public Tensor HS { get; set; }
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        /// <summary>
        /// The parameters live in these layers, which Seq2Seq gathers into its own WeightedLayers.
        /// </summary>
        public IWeightedLayer[] WeightedLayers { get; set; }
        public AttentionDecoder(int vocab, int wordvec, int hidden, bool initParam)
        {
            _embedW = new Tensor(new int[] { vocab, wordvec });
            if (initParam)
                _embedW.FillRandom(0.01f);

            _lstmWx = new Tensor(new int[] { wordvec, 4 * hidden });
            if (initParam)
                _lstmWx.FillRandom(1 / (float)Math.Sqrt(wordvec));

            _lstmWh = new Tensor(new int[] { hidden, 4 * hidden });
            if (initParam)
                _lstmWh.FillRandom(1 / (float)Math.Sqrt(hidden));

            _lstmB = new Tensor(new int[] { 4 * hidden });

            // The affine layer reads the attention context and the LSTM output side by side, so
            // its input is twice the hidden width; the context fills the first half.
            _affineW = new Tensor(new int[] { hidden + hidden , vocab });
            if (initParam)
                _affineW.FillRandom(1 / (float)Math.Sqrt(hidden + hidden));
            _affineB = new Tensor(new int[] { vocab });

            WeightedLayers = new IWeightedLayer[] {
                new TimeEmbedding (_embedW),
                new TimeLSTM (_lstmWx, _lstmWh, _lstmB, stateful:true),
                new TimeAttention (),
                new TimeAffine (_affineW, _affineB),
            };
        }
        public void Reset() { }
        public Tensor Forward(Tensor x)
        {
            // Takes the encoder state at the last time step: (i, i) on axis 1 drops that axis, so
            // an HS of shape (n, 5, h) gives (n, h) from step 4. The cell state is passed as null.
            Tensor h = HS.Sub((-1, -1), (HS.Shape[1] - 1, HS.Shape[1] - 1), (-1, -1));

            ((TimeLSTM)WeightedLayers[1]).SetState(h, null);

            int bn = x.Shape[0];
            int t = x.Shape[1];
            // h2 is the encoder's hidden width; the copy below takes the LSTM and attention
            // outputs to have that same width.
            int h2 = HS.Shape[2];

            Tensor x0 = WeightedLayers[0].Forward(x);
            Tensor x1 = WeightedLayers[1].Forward(x0);
            
            ((TimeAttention)WeightedLayers[2]).HS = this.HS;
            // HS is assigned first because the attention layer reads it during Forward.
            Tensor x2 = WeightedLayers[2].Forward(x1);

            // Joins the two outputs per step through raw indices. Element (b, ti, hi) sits at
            // offset + b*(t*h2 + stride[0]) + ti*(h2 + stride[1]) + hi*stride[2]; for a dense
            // input with t = 2 and h2 = 3, (1, 0, 2) is offset + 8.
            Tensor o= new Tensor(new int[] { bn, t, h2 + h2 });
            var (blop, offop, shop) = o.GetRaw();
            var (blip, offip, ship) = x2.GetRaw();
            var (blip2, offip2, ship2) = x1.GetRaw();
            for (int b = 0; b < bn; b++)
            {
                for (int ti = 0; ti < t; ti++)
                {
                    for (int hi = 0; hi < h2 + h2; hi++)
                    {
                        float val;
                        if (hi < h2)
                            val = blip[offip + b * (t * h2 + ship[0]) + ti * (h2 + ship[1]) + hi * ship[2]];
                        else 
                            val = blip2[offip2 + b * (t * h2 + ship2[0]) + ti * (h2 + ship2[1]) + (hi - h2) * ship2[2]];
                        
                        // o is new and dense, so stepping by its strides walks it in row-major
                        // order.
                        blop[offop] = val;
                        offop += shop[2];
                    }
                    offop += shop[1];
                }
                offop += shop[0];
            }

            return WeightedLayers[3].Forward(o);
        }
        public Tensor Backward(Tensor dout)
        {
            int bn = dout.Shape[0];
            int t = dout.Shape[1];

            Tensor hco = WeightedLayers[3].Backward(dout);
            int c = hco.Shape[2] / 2;

            // The first half is the gradient on the attention context and goes back through
            // attention; the second half goes straight to the LSTM output.
            Tensor dhat = hco.Sub((-1,-1),(-1,-1),((-1),c - 1));
            Tensor dc = hco.Sub((-1, -1), (-1, -1), (c , -1));

            Tensor dha = WeightedLayers[2].Backward(dhat);
            // The LSTM output fed both the attention query and the affine input, so the two
            // gradients are summed.
            Tensor dx = WeightedLayers[1].Backward(dc + dha);

            WeightedLayers[0].Backward(dx);

            // The encoder's last state also served as the LSTM's starting state, so DH is added
            // into the last step of the attention's DHS. CopyTo through the view writes into DHS
            // itself, and this must run after both Backward calls.
            Tensor dh = ((TimeLSTM)WeightedLayers[1]).DH;
            Tensor dhs = ((TimeAttention)WeightedLayers[2]).DHS;
            (dhs.Sub((-1, -1), (dhs.Shape[1] - 1, dhs.Shape[1] - 1), (-1, -1)) + dh)
                .CopyTo(dhs.Sub((-1, -1), (dhs.Shape[1] - 1, dhs.Shape[1] - 1), (-1, -1)));

            return dhs;
        }
        public Tensor Generate(Tensor hs, int start, int size)
        {
            Tensor h = hs.Sub((-1, -1), (hs.Shape[1] - 1, hs.Shape[1] - 1), (-1, -1));

            ((TimeLSTM)WeightedLayers[1]).SetState(h, null);

            int hsz = hs.Shape[2];
            List<float> samples = new List<float>();

            // Each step feeds in the id chosen last, beginning with start. The result leaves out
            // the start id and holds size ids.
            int index = start;
            for (int i = 0; i < size; i++)
            {
                // Decoder
                Tensor x = new Tensor(new int[] { 1, 1 });
                // Builds a (1, 1) batch of one id; the stateful LSTM keeps its state from the
                // previous step.
                x.Fill(new float[] { index });

                Tensor x0 = WeightedLayers[0].Forward(x);
                Tensor x1 = WeightedLayers[1].Forward(x0);
                var (blop2, offop2, shop2) = x1.GetRaw();

                ((TimeAttention)WeightedLayers[2]).HS = hs;
                Tensor x2 = WeightedLayers[2].Forward(x1);
                var (blip, offip, ship) = x2.GetRaw();

                // concat
                Tensor o = new Tensor(new int[] { 1, 1, hsz + hsz });
                var (blop, offop, shop) = o.GetRaw();
                float t=0;
                for (int hi = 0; hi < hsz + hsz; hi++)
                {
                    if (hi < hsz)
                        t = blip[offip + hi * ship[2]];
                    else
                        t = blop2[offop2 + (hi - hsz) * shop2[2]];
                    blop[offop] = t;
                    offop += shop[2];
                }

                // Sub((0, 0), (0, 0), ...) drops the batch and time axes, leaving the vocabulary
                // scores, and Max picks the first highest one.
                var ret = WeightedLayers[3].Forward(o).Sub((0, 0), (0, 0), (-1, -1)).Max();
                index = ret.Item1;
                samples.Add(index);
            }
            Tensor s = new Tensor(new int[] { samples.Count() });
            s.Fill(samples.ToArray());
            return s;
        }
    }
    public class PeakyEncoder : IWeightedLayer
    {
        private Tensor _embedW;
        private Tensor _lstmWx;
        private Tensor _lstmWh;
        private Tensor _lstmB;
        private Tensor _hs;
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        public IWeightedLayer[] WeightedLayers { get; set; }
        public PeakyEncoder(int vocab, int wordvec, int hidden, bool initParam)
        {
            _embedW = new Tensor(new int[] { vocab, wordvec });
            if (initParam)
                _embedW.FillRandom(0.01f);

            _lstmWx = new Tensor(new int[] { wordvec, 4 * hidden });
            if (initParam)
                _lstmWx.FillRandom(1 / (float)Math.Sqrt(wordvec));

            _lstmWh = new Tensor(new int[] { hidden, 4 * hidden });
            if (initParam)
                _lstmWh.FillRandom(1 / (float)Math.Sqrt(hidden));

            _lstmB = new Tensor(new int[] { 4 * hidden });


            WeightedLayers = new IWeightedLayer[]
            {
                new TimeEmbedding (_embedW),
                new TimeLSTM (_lstmWx, _lstmWh, _lstmB, stateful:false)
            };
        }
        public void Reset() { }
        public Tensor Forward(Tensor x)
        {
            foreach (IWeightedLayer layer in WeightedLayers)
                x = layer.Forward(x);
            // Keeps the states for Backward, which needs their shape.
            _hs = x;
            // Only the last step's hidden state, of shape (n, h), is passed on.
            return _hs.Sub((-1,-1), (_hs.Shape[1] - 1, _hs.Shape[1] - 1), (-1, -1));
        }
        public Tensor Backward(Tensor dout)
        {
            // Every step but the last gets a zero gradient and the last gets dout, since only the
            // last state was used.
            Tensor dhs = new Tensor(_hs.Shape);
            int t = dhs.Shape[1] - 1;
            dout.CopyTo(dhs.Sub((-1, -1), (t, t), (-1, -1)));
            dout = dhs;

            foreach (IWeightedLayer layer in WeightedLayers.Reverse())
                dout = layer.Backward(dout);
            return dout;
        }
    }
}
