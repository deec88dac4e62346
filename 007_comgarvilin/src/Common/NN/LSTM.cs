/*
 * Computes one LSTM time step for a batch. Forward gets all four gates from a single affine
 * product, A = x·Wx + hprev·Wh + b with shape (N, 4H), and slices A into four blocks of width H.
 * It stores the inputs, the gates and the new cell state in properties, and Backward reads those
 * stored values, so each instance serves one Forward followed by its Backward. W holds Wx at index
 * 0 and Wh at index 1, matching _wx and _wh.
 */
using System;
using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
	public class LSTM : IWeightedLayerTime {
		public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

		public const int _wx = 0;
		public const int _wh = 1;

        public Tensor X { get; set; }
        public Tensor hprev { get; set; }
        public Tensor cprev { get; set; }
        public Tensor hnext { get; set; }
        public Tensor cnext { get; set; }

        public Tensor f { get; set; }
        public Tensor g { get; set; }
        public Tensor i { get; set; }
        public Tensor o { get; set; }

        public LSTM(Tensor wx, Tensor wh, Tensor b) {
			W.Add(wx);
			W.Add(wh);
			B.Add(b);
			DW.Add(new Tensor(wx.Shape));
			DW.Add(new Tensor(wh.Shape));
			DB.Add(new Tensor(b.Shape));
		}

		/// <summary>
		/// prev is { hprev, cprev }, both of shape (N, H). The method returns { hnext, cnext }.
		/// </summary>
		public Tensor[] Forward(Tensor x, Tensor[] prev) {
			X = x;
            this.hprev = prev[0];
			this.cprev = prev[1];

            var N = hprev.Shape[0];
            var H = hprev.Shape[1];

            // The bias vector is copied into each of the N rows so that it can be added to the (N,
            // 4H) product.
            var tBroadcastBias =    new Tensor(new[] { N, 4 * H });
                                    tBroadcastBias.FillRow(B[0]);

            var A = (X * W[0] + hprev * W[1] + tBroadcastBias);

            // Sub bounds are inclusive and (-1, -1) selects a whole axis. With H = 2 the four
            // blocks are columns 0-1, 2-3, 4-5 and 6-7.
            f = A.Sub((-1, -1), (0, H - 1));
            g = A.Sub((-1, -1), (H, H * 2 - 1));
            i = A.Sub((-1, -1), (H * 2, H * 3 - 1));
            o = A.Sub((-1, -1), (H * 3, H * 4 - 1));
            
            // f, i and o use the sigmoid, which maps to (0, 1); g uses tanh.
            f = f.Map((v) => (float)(1 / (1 + Math.Exp(-v))));
            g = g.Map((v) => (float)Math.Tanh(v));
            i = i.Map((v) => (float)(1 / (1 + Math.Exp(-v))));
            o = o.Map((v) => (float)(1 / (1 + Math.Exp(-v))));

            // Elementwise, c' = f*c + g*i and h' = o*tanh(c').
            cnext = Tensor.HadamardProduct(f, cprev) + Tensor.HadamardProduct(g, i);
            hnext = Tensor.HadamardProduct(o, cnext.Map((v) => (float)Math.Tanh(v)));

            return new[] { hnext, cnext };
		}

		/// <summary>
		/// next is { dhnext, dcnext } from the following step. The method returns { dx, dhprev,
		/// dcprev }, and DW and DB are replaced on each call, not accumulated.
		/// </summary>
		public Tensor[] Backward(Tensor[] next) {
			Tensor dhnext = next[0];
            Tensor dcnext = next[1];

            var N = dhnext.Shape[0];
            var H = dhnext.Shape[1];

            var tanhCnext = cnext.Map((v) => (float)Math.Tanh(v));
            // The cell gradient also gets the path through hnext = o*tanh(cnext), using tanh' = 1
            // - tanh².
            dcnext += Tensor.HadamardProduct(Tensor.HadamardProduct(dhnext, o), tanhCnext.Map((v) => 1 - v * v));

            var dcprev = Tensor.HadamardProduct(dcnext, f);
            var dg = Tensor.HadamardProduct(dcnext, g);
            var df = Tensor.HadamardProduct(dcnext, cprev);
            var dot = Tensor.HadamardProduct(dhnext, tanhCnext);
            var di = Tensor.HadamardProduct(dcnext, i);

            dg = Tensor.HadamardProduct(dg, Tensor.HadamardProduct(i, i.Map((v) => 1 - v)));
            df = Tensor.HadamardProduct(df, Tensor.HadamardProduct(f, f.Map((v) => 1 - v)));
            dot = Tensor.HadamardProduct(dot, Tensor.HadamardProduct(o, o.Map((v) => 1 - v)));
            di = Tensor.HadamardProduct(di, g.Map((v) => 1 - v * v));

            var dA = new Tensor(new[] { N, H * 4 });
            df.CopyTo(dA.Sub((-1, -1), (0, H - 1)));
            di.CopyTo(dA.Sub((-1, -1), (H, H * 2 - 1)));
            dg.CopyTo(dA.Sub((-1, -1), (H * 2, H * 3 - 1)));
            dot.CopyTo(dA.Sub((-1, -1), (H * 3, H * 4 - 1)));

            // Each weight gradient is the stored input, transposed, times dA, which gives the
            // shapes of Wh and Wx.
            DW[1] =     hprev.Transpose(new[] { 1, 0 }) * dA;
            DW[0] =     X.Transpose(new[] { 1, 0 }) * dA;

            DB[0] = dA.SumColumn();

            var dx = dA * W[0].Transpose(new[] { 1, 0 });
            var dhprev = dA * W[1].Transpose(new[] { 1, 0 });

            return new[] {dx, dhprev, dcprev };
		}
	}
}
