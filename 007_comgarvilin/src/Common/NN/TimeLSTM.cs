/*
 * Runs an LSTM over an (N, T, D) sequence by chaining one LSTM step per time index, with all steps
 * sharing the same Wx, Wh and b tensors. Forward carries H and C from step to step and collects
 * each H into an (N, T, hidden) result. Backward walks the saved steps in reverse, passes the
 * state gradients backward and sums the weight gradients of every step. When Stateful is set, the
 * final H and C carry into the next Forward until Reset or SetState changes them.
 */
using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
	public class TimeLSTM : IWeightedLayer {
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

		public const int _wx = 0;
		public const int _wh = 1;

		/// <summary>
		/// Holds the step objects from the latest Forward in time order; Backward indexes them by
		/// t.
		/// </summary>
		private List<LSTM> _layers;

        public Tensor H { get; set; }
        public Tensor DH { get; set; }

        public Tensor C { get; set; }
        public Tensor DC { get; set; }

        public bool Stateful { get; set; }
		
		public TimeLSTM(Tensor wx, Tensor wh, Tensor b, bool stateful) {
			W.Add(wx);
			W.Add(wh);
			B.Add(b);

            DW.Add(new Tensor(wx.Shape));
            DW.Add(new Tensor(wh.Shape));
            DB.Add(new Tensor(b.Shape));

			Stateful = stateful;
			_layers = new List<LSTM>();
		}

		public Tensor Forward(Tensor x) {
			int N = x.Shape[0]; //Batch
			int T = x.Shape[1];
			int D = x.Shape[2];
			// The hidden size comes from the row count of Wh.
			int hiddenSize = W[1].Shape[0];

            _layers.Clear();

            Tensor hs = new Tensor(new[] { N, T, hiddenSize });

            // A null state, such as from SetState(h, null), makes that part start at zeros even
            // when Stateful is set.
            if (!Stateful || H == null) H = new Tensor(new[] { N, hiddenSize });
            if (!Stateful || C == null) C = new Tensor(new[] { N, hiddenSize });

            for (var t = 0; t < T; t++) {
                LSTM l = new LSTM(W[0], W[1], B[0]);
                var r = l.Forward(
                    x.Sub((-1, -1), (t, t), (-1, -1)),
                    new[] { H, C });
                H = r[0];
                C = r[1];
                H.CopyTo(hs.Sub((-1, -1), (t, t), (-1, -1)));
                _layers.Add(l);
            }

			return hs;
		}

		public Tensor Backward(Tensor dout) {
			int N = dout.Shape[0];
			int T = dout.Shape[1];
			int D = W[0].Shape[0];
			int H = dout.Shape[2];

			Tensor dXs = new Tensor(new[] { N, T, D });
			Tensor dh = null;
			Tensor dhPrev = new Tensor(new[] { N, H });
			Tensor dcPrev = new Tensor(new[] { N, H });

			DW.Clear();
			DW.Add(new Tensor(W[0].Shape));
			DW.Add(new Tensor(W[1].Shape));

            DB.Clear();
			DB.Add(new Tensor(B[0].Shape));

            for (var t = T - 1; t >= 0; t--) {
                // Each step's hidden gradient is its slice of dout plus the gradient flowing back
                // from step t + 1. The last step starts from zeros.
                var dd = _layers[t].Backward(new[]
                {
                    dout.Sub((-1, -1), (t, t), (-1, -1)) + dhPrev,
                    dcPrev
                });

                dh = dd[0];
                dhPrev = dd[1];
                dcPrev = dd[2];

                dh.CopyTo(dXs.Sub((-1, -1), (t, t), (-1, -1)));
                // The per-step gradients are summed because every step shares the same weights.
                DW[0] += _layers[t].DW[0];
                DW[1] += _layers[t].DW[1];
                DB[0] += _layers[t].DB[0];
            }

            // The gradient with respect to the initial hidden state, for callers that supplied
            // that state through SetState.
            DH = dhPrev;

			return dXs;
		}

		public void SetState(Tensor h, Tensor c) {
			H = h;
			C = c;
		}

		public (Tensor, Tensor) GetState() {
			return (H, C);
		}

		public void Reset() {
			H = null;
			C = null;
		}
	}
}
