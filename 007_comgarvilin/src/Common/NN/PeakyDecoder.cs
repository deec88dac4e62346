/*
 * Decodes a sequence while feeding a fixed context HS of shape (N, hidden) into every time step.
 * HS is the initial LSTM state, and it is also placed before each step's word embedding on the way
 * into the LSTM, and before each LSTM output on the way into the output affine layer. Forward
 * needs HS to be set first. Backward splits the incoming gradients into the HS parts and the rest,
 * runs them back through the three layers, and returns the total gradient for HS. Generate follows
 * the same path one token at a time and feeds each argmax prediction back in.
 */
using System.Collections.Generic;
using System.Linq;
using System;

 namespace com.garvilin.Common.NN {
	public class PeakyDecoder : IWeightedLayer {
        private Tensor _embedW;
		private Tensor _lstmWx;
		private Tensor _lstmWh;
		private Tensor _lstmB;
		private Tensor _affineW;
		private Tensor _affineB;
        private int _hidden;
		 
		public IWeightedLayer[] WeightedLayers { get; set; }
        public Tensor HS { get; set; }

		public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        /// <summary>
        /// The weight shapes follow the concatenations: the LSTM input is hidden + wordvec wide and
        /// the affine input is hidden + hidden. Random scales are 0.01 for the embedding and
        /// 1/sqrt(fan-in) for the rest, and biases stay zero. With initParam false, every weight
        /// stays as created.
        /// </summary>
        public PeakyDecoder(int vocab, int wordvec, int hidden, bool initParam) {
            _embedW = new Tensor(new[] { vocab, wordvec });
                if(initParam) _embedW.FillRandom(0.01f);
			_lstmWx = new Tensor(new[] { hidden + wordvec, 4 * hidden });
                if(initParam) _lstmWx.FillRandom(1.0f / (float)Math.Sqrt(hidden + wordvec));
            _lstmWh = new Tensor(new[] { hidden, 4 * hidden });
                if(initParam) _lstmWh.FillRandom(1.0f / (float)Math.Sqrt(hidden));
            _lstmB = new Tensor(new[] { 4 * hidden });
            _affineW = new Tensor(new[] { hidden + hidden, vocab });
                if(initParam) _affineW.FillRandom(1.0f / (float)Math.Sqrt(hidden + hidden));
            _affineB = new Tensor(new[] { vocab });

			// The order matters: index 0 is the embedding, 1 the stateful LSTM and 2 the output
			// affine layer. The other methods address the layers by these indices.
			WeightedLayers = new IWeightedLayer[] {
				new TimeEmbedding(_embedW),
				new TimeLSTM(_lstmWx, _lstmWh, _lstmB, true),
				new TimeAffine(_affineW, _affineB)
			};
		}

		public void Reset() {
		}

		/// <summary>
		/// x holds word IDs in shape (N, T). Setting the LSTM state to (HS, null) starts each
		/// Forward with hidden = HS and a zero cell state.
		/// </summary>
		public Tensor Forward(Tensor x) {
            ((TimeLSTM)WeightedLayers[1]).SetState(HS, null);

            int N = x.Shape[0];
			int T = x.Shape[1];

            // Kept for Backward, which needs the point that splits the HS part from the rest.
            _hidden = HS.Shape[1];

            var embed   = WeightedLayers[0].Forward(x);
            var em      = embed.GetRaw();
            float[] d = em.value;
            int dOffset = em.offset;
            int[] ds = em.stride;
            int D = embed.Shape[2];

            var cc      = new Tensor(new[] { N, T, _hidden + D });
            var cs      = cc.GetRaw();
            float[] c   = cs.value;
            int cOffset = cs.offset;
            int[] cs2     = cs.stride;
            
            var hr      = HS.GetRaw();
            float[] h   = hr.value;
            int hOffset = hr.offset;
            int[] hs2   = hr.stride;

            // Fills cc with shape (N, T, hidden + D). For each (n, t), the first hidden values
            // come from HS[n] and the rest from the embedding at (n, t).
            for(var n = 0; n < N; n++) {
                for(var t = 0; t < T; t++) {
                    for(var v = 0; v < _hidden + D; v++) {
                        float e;
                        if(v < _hidden) {
                            e = h[hOffset + n * (_hidden + hs2[0]) + v * hs2[1]];
                        } else {
                            e = d[dOffset + n * (T * D + ds[0]) + t * (D + ds[1]) + (v - _hidden) * ds[2]];
                        }
                        c[cOffset] = e;
                        cOffset += cs2[2];
                    }
                    cOffset += cs2[1];
                }
                cOffset += cs2[0];
            }

            var hs1 = WeightedLayers[1].Forward(cc);

            var dd      = new Tensor(new[] { N, T, _hidden + _hidden });
            var ds1     = dd.GetRaw();
            float[] d2  = ds1.value;
            int d2Offset= ds1.offset;
            int[] d2s   = ds1.stride;

            var hr1     = HS.GetRaw();
            h           = hr1.value;
            hOffset     = hr1.offset;
            hs2         = hr1.stride;

            var h1r     = hs1.GetRaw();
            float[] h1  = h1r.value;
            int h1Offset= h1r.offset;
            int[] h1s   = h1r.stride;

            // Builds the affine input the same way: HS[n] followed by the LSTM output at (n, t),
            // for a shape of (N, T, 2 * hidden).
            for(var n = 0; n < N; n++) {
                for(var t = 0; t < T; t++) {
                    for(var v = 0; v < _hidden + _hidden; v++) {
                        float e = 0;
                        if(v < _hidden) {
                            e = h[hOffset + n * (_hidden + hs2[0]) + v * hs2[1]];
                        } else {
                            e = h1[h1Offset + n * (T * _hidden + h1s[0]) + t * (_hidden + h1s[1]) + (v - _hidden) * h1s[2]];
                        }
                        d2[d2Offset] = e;
                        d2Offset += d2s[2];
                    }
                    d2Offset += d2s[1];
                }
                d2Offset += d2s[0];
            }

            var hs1r = WeightedLayers[2].Forward(dd);

            return hs1r;
		}

		public Tensor Backward(Tensor dout) {
			int N = dout.Shape[0];
			int T = dout.Shape[1];

			// The affine gradient has shape (N, T, 2 * hidden). Its first hidden columns belong to
			// the copies of HS and the rest to the LSTM output.
			var dhs = WeightedLayers[2].Backward(dout);

            var cc      = dhs.Sub((-1, -1), (-1, -1), (-1, _hidden - 1));
            var dhs0    = dhs.Sub((-1, -1), (-1, -1), (_hidden, -1));
            var dhs1    = WeightedLayers[1].Backward(dhs0);
            // The LSTM input gradient splits the same way, with the HS part first and the
            // embedding part after it.
            var dd      = dhs1.Sub((-1, -1), (-1, -1), (-1, _hidden - 1));
            var dhs2    = dhs1.Sub((-1, -1), (-1, -1), (_hidden, -1));
            WeightedLayers[0].Backward(dhs2);

            var cr      = (cc+dd).GetRaw();
            float[] c   = cr.value;
            int cOffset = cr.offset;
            int[] cs    = cr.stride;

            Tensor dh   = new Tensor(new[] { N, _hidden });
            var dr      = dh.GetRaw();
            float[] d   = dr.value;
            int dOffset = dr.offset;
            int[] ds    = dr.stride;

            // HS was copied into every time step, so its gradient sums both HS parts over T. For
            // example, with T = 3, three (N, hidden) slices are added into dh.
            for(var n = 0; n < N; n++) {
                for(var v = 0; v < _hidden; v++) {
                    var acc = 0f;
                    for(var t = 0; t < T; t++) {
                        acc += c[cOffset + n * (_hidden * T + cs[0]) + t * (_hidden + cs[1]) + v * cs[2]];
                    }
                    d[dOffset + n * (_hidden + ds[0]) + v * ds[1]] = acc;
                }
            }
            // Adds the gradient that reached the LSTM's initial hidden state, which was HS as
            // well.
            return ((TimeLSTM)WeightedLayers[1]).DH + dh;
		}

		/// <summary>
		/// Decodes greedily for a single sequence. hs must be (1, hidden) and start is the first
		/// word ID. The returned 1-D tensor holds size predicted IDs and does not include start.
		/// </summary>
		public Tensor Generate(Tensor hs, int start, int size) {
			((TimeLSTM)WeightedLayers[1]).SetState(hs, null);

            int H = hs.Shape[1];

            List<float> sampled = new List<float>();

            int sampleID = start;

			// Viewed as (1, 1, H) so it can be read with the same three-axis strides as the step
			// tensors.
			var h = hs.Reshape(new[] { 1, 1, H });

			// The LSTM is stateful, so the state set once above carries over from one iteration to
			// the next.
			for(var i = 0; i < size; i++) {
                float e = 0;

				// A (1, 1) batch: one sequence of one step, holding the current ID as a float.
				var x = new Tensor(new[] { 1, 1 });
				x.Fill(new float[] { sampleID });

				var x1 = WeightedLayers[0].Forward(x);
                var r1 = x1.GetRaw();
                float[] d1 = r1.value;
                int d1Offset = r1.offset;
                int[] d1s = r1.stride;
                int D = x1.Shape[2];

				var x2 = new Tensor(new[] { 1, 1, H + D });
                var r2 = x2.GetRaw();
                float[] d2 = r2.value;
                int d2Offset = r2.offset;
                int[] d2s = r2.stride;

				var hr = h.GetRaw();
                float[] h2 = hr.value;
                int h2Offset = hr.offset;
                int[] h2s = hr.stride;

                for(var j = 0; j < H + D; j++) {
                    if(j < H) {
                        e = h2[h2Offset + j * h2s[2]];
                    } else {
                        e = d1[d1Offset + (j - H) * d1s[2]];
                    }
                    d2[d2Offset] = e;
                    d2Offset += d2s[2];
                }

                var r3 = WeightedLayers[1].Forward(x2);
                var r4 = r3.GetRaw();
                float[] d3 = r4.value;
                int d3Offset = r4.offset;
                int[] d3s = r4.stride;

				var x3 = new Tensor(new[] { 1, 1, H + H });
                var r5 = x3.GetRaw();
                float[] d4 = r5.value;
                int d4Offset = r5.offset;

				var hr2 = h.GetRaw();
                float[] h3 = hr2.value;
                int h3Offset = hr2.offset;
                int[] h3s = hr2.stride;

                for(var j=0; j < H+H; j++) {
                    if(j < H) {
                        e = h3[h3Offset+j* h3s[2]];
                    } else {
                        e = d3[d3Offset + (j-H) * d3s[2]];
                    }
                    d4[d4Offset] = e;
                    d4Offset += d2s[2];
                }

				// Takes the vocabulary scores at the single (batch, step) position. The index of
				// the highest score becomes the next input ID.
				var r8 = WeightedLayers[2].Forward(x3).Sub((0, 0), (0, 0), (-1, -1));
				var r = r8.Max();
                sampleID = r.index;
                sampled.Add(sampleID);
			}
            var tf = new Tensor(new[] { sampled.Count() });
            tf.Fill(sampled.ToArray());
            return tf;
        }
    }
}
