/*
 * Computes one vanilla RNN step: Forward calculates hnext = tanh(hprev·Wh + x·Wx + b) and keeps x,
 * hprev and hnext. Backward uses those stored values to produce the input, state and weight
 * gradients.
 */
using System.Collections.Generic;
using System;

namespace com.garvilin.Common.NN
{
	public class RNN : IWeightedLayerTime {
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        public const int _wx = 0;
        public const int _wh = 1;

        public Tensor X { get; set; }
        public Tensor HPrev { get; set; }
        public Tensor HNext { get; set; }

		public RNN(Tensor wx, Tensor wh, Tensor b) {
			W.Add(wx);
			W.Add(wh);
			B.Add(b);

			// DW and DB hold null placeholders until Backward fills them, which keeps their
			// indices aligned with W and B.
			DB.Add(null);
			DW.Add(null);
			DW.Add(null);
		}

		public Tensor[] Forward(Tensor x, Tensor[] prev) {
			X = x;
            HPrev = prev[0];
            var t = HPrev * W[1] + X * W[0];
            var bias = new Tensor(t.Shape);
            bias.FillRow(B[0]);

            HNext = (t + bias).Map((v) => (float)Math.Tanh((float)v));
            return new[] { HNext };
		}

		public Tensor[] Backward(Tensor[] dnext) {
			// The tanh derivative is taken from the stored output: 1 - hnext².
			Tensor dout = Tensor.HadamardProduct(dnext[0], HNext.Map((v) => 1 - v * v));
			DB[0] = dout.SumColumn();
            DW[1] = HPrev.Transpose(new[] { 1, 0 }) * dout;
			Tensor dHPrev = dout * W[1].Transpose(new[] { 1, 0 });
            DW[0] = X.Transpose(new[] { 1, 0}) * dout;
			Tensor dX = dout * W[0].Transpose(new[] { 1, 0 });

			return new [] { dX, dHPrev };
		}
	}
}
