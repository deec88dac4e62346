/*
 * Runs a simple recurrent layer over every time step of a (batch, time, features) input. It
 * creates one RNN cell per step, and all cells share the same Wx, Wh and bias. The hidden state H
 * passes from step to step and, when Stateful, from one Forward call to the next until Reset
 * clears it. Backward walks the cells in reverse, feeding each one its output gradient plus the
 * hidden-state gradient from the step after it. It sums every cell's weight gradients into DW and
 * DB.
 */
using System;
using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    public class TimeRNN : IWeightedLayer
    {
        public const int _wx = 0;
        public const int _wh = 1;

        List<RNN> _layers;

        public Tensor H { get; set; }
        public Tensor DH { get; set; }
        public bool Stateful { get; set; }

        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        public TimeRNN(Tensor wx, Tensor wh, Tensor b, bool stateful)
        {
            W.Add(wx);
            W.Add(wh);
            B.Add(b);
            Stateful = stateful;
            _layers = new List<RNN>();
        }

        public Tensor Forward(Tensor x)
        {
            var n = x.Shape[0];
            var tn = x.Shape[1];
            var d = x.Shape[2];
            // Hidden size comes from the column count of Wh.
            var h = W[_wh].Shape[1];
            // Cells from the previous call are dropped. Backward relies on the cells of the latest
            // Forward, one per time step.
            _layers.Clear();

            var res = new Tensor(new[] { n, tn, h });
            // Starts from a new zero state unless the layer is stateful and already holds one.
            if (!Stateful || H == null)
                H = new Tensor(new[] { n, h });

            for (int t = 0; t < tn; t++)
            {
                var layer = new RNN(W[_wx], W[_wh], B[0]);
                var hs = layer.Forward(x.Sub((-1, -1), (t, t),(-1,-1)), new[] { H });
                H = hs[0];
                H.CopyTo(res.Sub((-1, -1), (t, t), (-1, -1)));
                _layers.Add(layer);
            }

            return res;
        }

        public Tensor Backward(Tensor dout)
        {
            var n = dout.Shape[0];
            var tn = dout.Shape[1];
            var d = W[_wx].Shape[0];
            var h = dout.Shape[2];
            var res = new Tensor(new[] { n, tn, d });

            Tensor dx = null;
            Tensor dh = new Tensor(new[] { n, h });


            DW.Clear();
            // Fresh zero gradients are created each call, so accumulation across steps starts from
            // zero.
            DW.Add(new Tensor(W[_wx].Shape));
            DW.Add(new Tensor(W[_wh].Shape));
            DB.Clear();
            DB.Add(new Tensor(B[0].Shape));

            for (int t = tn - 1; t >= 0; t--)
            {
                // dh from step t+1 is added to this step's output gradient, because H at step t
                // fed both the output and the next step. At the last step dh is still all zeros.
                var hs = _layers[t].Backward(new[] { dout.Sub((-1, -1), (t, t), (-1,-1)) + dh });
                dx = hs[0];
                dh = hs[1];

                dx.CopyTo(res.Sub((-1, -1), (t, t), (-1, -1)));
                DW[_wx] += _layers[t].DW[_wx];
                DW[_wh] += _layers[t].DW[_wh];
                DB[0] += _layers[t].DB[0];
            }
            return res;
        }

        public void Reset()
        {
            H = null;
        }

    }
}
