/*
 * Maps integer ids to rows of a weight matrix and routes gradients back into that matrix.
 * Embedding handles one id per batch row; TimeEmbedding runs one Embedding per time step over an
 * (n,t) id tensor, all sharing W[0], and sums their gradients. Both Backward methods return null,
 * passing no gradient upstream.
 */
using System;
using System.Collections.Generic;
namespace com.garvilin.Common.NN
{
    public class Embedding : IWeightedLayer
    {
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();
        public Tensor Index { get; set; }
        public Embedding(Tensor w)
        {
            W.Add(w);
            DW.Add(new Tensor(w.Shape));
        }
        public Tensor Forward(Tensor x)
        {
            Index = x;

            Tensor o = new Tensor(new int[] { x.Shape[0], W[0].Shape[1] });

            var (bl, off, sh) = x.GetRaw();
            for (int n = 0; n < x.Shape[0]; n++)
            {
                // Ids are stored as floats and cast with truncation, so 3.0 reads row 3; the
                // offset then steps by sh[0] to the next id.
                int idx = (int)bl[off];
                W[0].Sub((idx, idx))
                    .CopyTo(o.Sub((n, n)));
                off += sh[0];
            }
            return o;
        }
        public Tensor Backward(Tensor dout)
        {
            // Zeroing first means only this batch counts; repeated ids add up, e.g. ids (2,2)
            // leave row 2 holding the sum of both dout rows.
            DW[0].FillZero();

            var (bl, off, sh) = Index.GetRaw();
            for (int n = 0; n < Index.Shape[0]; n++)
            {
                int idx= (int)bl[off];
                Tensor dbl = DW[0].Sub((idx, idx));
                (dbl + dout.Sub((n, n)))
                    .CopyTo(dbl);
                off += sh[0];
            }
            return null;
        }
        public void Reset() { }
    }
    public class TimeEmbedding : IWeightedLayer
    {
        public IList<Tensor> W { get; set; } = new List<Tensor>(); 
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        private ILayer[] _layers;

        public TimeEmbedding(Tensor w)
        {
            W.Add(w);
            DW.Add(new Tensor(w.Shape));
        }
        public Tensor Forward(Tensor x)
        {
            int n = x.Shape[0];
            int t = x.Shape[1];
            int h = W[0].Shape[1];

            Tensor o = new Tensor(new int[] { n, t, h });

            _layers = new ILayer[t];
            for(int ti=0; ti<t; ti++)
            {
                // Every step's Embedding gets the same W[0] tensor, so all read one weight matrix
                // while each keeps its own DW tensor.
                Embedding layer = new Embedding(W[0]);
                layer.Forward(x.Sub((-1, -1), (ti, ti)))
                    .CopyTo(o.Sub((-1, -1), (ti, ti), (-1, -1)));

                _layers[ti] = layer;
            }
            return o;
        }
        public Tensor Backward(Tensor dout)
        {
            int n = dout.Shape[0];
            int t = dout.Shape[1];
            int h = dout.Shape[2];


            // Each step's Backward zeroes and refills its own DW, so the totals are gathered here
            // after zeroing this layer's DW.
            DW[0].FillZero();

            for (int ti = 0; ti < t; ti++)
            {
                Embedding layer = _layers[ti] as Embedding;
                layer.Backward(dout.Sub((-1, -1), (ti, ti), (-1, -1)));
                DW[0] += layer.DW[0];
            }

            return null;
        }
        public void Reset() { }
    }
}
