/*
 * Scores each output position of a sequence against the vocabulary, using a full set of encoder
 * states placed in HS before the call. The last time step of HS seeds the LSTM's hidden state.
 * Token ids then pass through the embedding, the LSTM and an attention layer that reads HS. Each
 * step's attention result is joined with the LSTM output before the affine layer. Backward walks
 * the same four layers in reverse and returns the gradient for HS, and Generate repeats the
 * forward path one token at a time, feeding each chosen id back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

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

		public IWeightedLayer[] WeightedLayers { get; set; }
		public IList<Tensor> W { get; set; } = new List<Tensor>();
		public IList<Tensor> B { get; set; } = new List<Tensor>();
		public IList<Tensor> DW { get; set; } = new List<Tensor>();
		public IList<Tensor> DB { get; set; } = new List<Tensor>();

		public Tensor HS { get; set; }

		public AttentionDecoder(int vocab, int wordvec, int hidden, bool initParam)
		{
			_embedW = new Tensor(new int[] { vocab, wordvec });
			if (initParam)
			{
				_embedW.FillRandom(0.01f);
			}
			_lstmWx = new Tensor(new int[] { wordvec, 4 * hidden });
			if (initParam)
			{
				_lstmWx.FillRandom(1f / (float)Math.Sqrt(wordvec));
			}
			_lstmWh = new Tensor(new int[] { hidden, 4 * hidden });
			if (initParam)
			{
				_lstmWh.FillRandom(1f / (float)Math.Sqrt(hidden));
			}
			_lstmB = new Tensor(new int[] { 4 * hidden });

			// Input width is hidden + hidden because Forward hands the affine layer the attention
			// output and the LSTM output side by side.
			_affineW = new Tensor(new int[] { hidden + hidden, vocab });
			if (initParam)
			{
				_affineW.FillRandom(1f / (float)Math.Sqrt(hidden + hidden));
			}
			_affineB = new Tensor(new int[] { vocab });

			WeightedLayers = new IWeightedLayer[]
			{
				new TimeEmbedding(_embedW),
				new TimeLSTM(_lstmWx,_lstmWh, _lstmB, true),
				new TimeAttention(),
				new TimeAffine(_affineW,_affineB)
			};
		}

		public void Reset()
		{
		}

		public Tensor Forward(Tensor x)
		{
			// HS is read as [batch, time, hidden]; the range on axis 1 keeps only the final
			// encoder step, which becomes the LSTM's starting hidden state while the cell state is
			// passed as null.
			Tensor hLast = HS.Sub(new (int, int)[] { (-1, -1), (HS.Shape[1] - 1, HS.Shape[1] - 1), (-1, -1)});
			((TimeLSTM)this.WeightedLayers[1]).SetState(hLast, null);

			var N = x.Shape[0];
			var T = x.Shape[1];
			var H = HS.Shape[2];
			var xs = this.WeightedLayers[0].Forward(x);
			var hs = this.WeightedLayers[1].Forward(xs);
			((TimeAttention)this.WeightedLayers[2]).HS = this.HS;
			var att = this.WeightedLayers[2].Forward(hs);


			var ss = new Tensor(new int[] { N, T,  H + H});

			var (ssdata, ssOF, ssG) = ss.GetRaw();

			var (dataA, offsetA, gainA) = att.GetRaw();

			var (dataB, offsetB, gainB) = hs.GetRaw();

			// Builds ss[n, t, :H] from the attention output and ss[n, t, H:] from the LSTM output.
			// Reads index the raw array with each tensor's gain terms as extra stride, and the
			// write cursor moves by ssG[2] per element, ssG[1] after a row and ssG[0] after a
			// batch item, in step with that scheme. With H = 3, slot h = 4 comes from hs at hidden
			// index 1.
			for (var n = 0; n < N; n++)
			{
				for (var t = 0; t < T; t++)
				{
					for (var h = 0; h < H + H; h++)
					{
						float value;
						if (h < H)
						{
							value = dataA[offsetA + n * (T * H + gainA[0]) + t * (H + gainA[1]) + h * gainA[2]];
						}
						else
						{
							value = dataB[offsetB + n * (T * H + gainB[0]) + t * (H + gainB[1]) + (h - H) * gainB[2]];
						}
						ssdata[ssOF] = value;
						ssOF += ssG[2];
					}
					ssOF += ssG[1];
				}
				ssOF += ssG[0];
			}
			return this.WeightedLayers[3].Forward(ss);
		}

		public Tensor Backward(Tensor dout)
		{
			var x = dout.Shape[0];
			var t = dout.Shape[1];
			var dss = this.WeightedLayers[3].Backward(dout);
			// The affine input was 2H wide, so halving its gradient width gives H.
			var H = dss.Shape[2] / 2;

			// The ranges split dss at H. The first half matches the attention part of ss and goes
			// back through attention. The second half matches the LSTM output and is added to the
			// gradient that attention returns for hs before entering the LSTM.
			var datH = dss.Sub(new (int, int)[] { (-1, -1), (-1, -1), (-1, H - 1) });
			var datA = dss.Sub(new (int, int)[] { (-1, -1), (-1, -1), (H, -1) });

			var dhs0 = this.WeightedLayers[2].Backward(datH);
			var dhs1 = this.WeightedLayers[1].Backward(datA + dhs0);
			this.WeightedLayers[0].Backward(dhs1);
			// The encoder's last step also fed the LSTM start state, so the LSTM's gradient for
			// that state is added onto the last step of the attention layer's HS gradient, written
			// back through the Sub window. dh is returned as the full gradient for HS.
			var dhs = ((TimeLSTM)this.WeightedLayers[1]).DH;
			var dh = ((TimeAttention)this.WeightedLayers[2]).DHS;

			var sub = dh.Sub(new (int, int)[] { (-1, -1), (dh.Shape[1] - 1, dh.Shape[1] - 1), (-1, -1) });
			(sub + dhs).CopyTo(sub);
			return dh;
		}

		public Tensor Generate(Tensor hs, int start, int size)
		{
			// Same seeding as Forward: the final step of hs becomes the LSTM start state.
			var h = hs.Sub(new (int, int)[] { (-1, -1), (hs.Shape[1] - 1, hs.Shape[1] - 1), (-1, -1) });
			((TimeLSTM)this.WeightedLayers[1]).SetState(h, null);

			var H = hs.Shape[2];

			var sampled = new List<float>();
			var sampleID = start;

			// Each pass feeds one id as a [1,1] batch and builds the [1,1,2H] join of attention
			// result and LSTM output. It takes the first item of Max over that single position's
			// scores as the next id, so the choice is greedy. The chosen id is both stored and
			// used as the next input; start itself is not stored.
			for (var i = 0; i < size; i++)
			{
				var oldxs = new Tensor(new int[] { 1, 1 });
				oldxs.Fill(new float[] { sampleID });
				var xs = this.WeightedLayers[0].Forward(oldxs);
				var hs1 = ((TimeLSTM)this.WeightedLayers[1]).Forward(xs);

				(float[], int, int[]) hs1d = hs1.GetRaw();
				float[] hs1D = hs1d.Item1;
				var hs1OF = hs1d.Item2;
				var hs1G = hs1d.Item3;

				((TimeAttention)this.WeightedLayers[2]).HS = hs;
				var att = this.WeightedLayers[2].Forward(hs1);

				var (attD, attOF, attG) = att.GetRaw();

				var outD = new Tensor(new int[] { 1, 1, H + H });

				var (outDa, outOF, outG) = outD.GetRaw();
				for (var j = 0; j < H + H; j++)
				{
					float value;
					if (j < H)
					{
						value = attD[attOF + j * attG[2]];
					}
					else
					{
						value = hs1D[hs1OF + (j - H) * hs1G[2]];
					}
					outDa[outOF] = value;
					outOF += outG[2];
				}
				Tensor outD2 = this.WeightedLayers[3].Forward(outD);
				sampleID = outD2.Sub(new (int, int)[] { (0, 0), (0, 0), (-1, -1) }).Max().Item1;
				sampled.Add(sampleID);
			}
			// Result is a 1-D tensor holding the chosen ids as floats, one per pass.
			var s = new Tensor(new int[] { Enumerable.Count(sampled) });
			s.Fill(sampled.ToArray());
			return s;
		}
	}
}
