/*
 * Decodes a sequence from one encoder vector per batch item, placed in HS before Forward, by
 * feeding that vector to every time step. HS starts the LSTM and is joined in front of each step's
 * embedding as LSTM input. It is joined again in front of each LSTM output as affine input.
 * Backward collects the gradient from all three uses into one [batch, hidden] result, and Generate
 * runs the same path one token at a time with greedy choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.NN
{
	public class PeakyDecoder : IWeightedLayer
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

		/// <summary>
		/// Set in Forward from HS and read by Backward to split gradients, so Backward needs a
		/// prior Forward.
		/// </summary>
		private int _hidden;

		public PeakyDecoder(int vocab, int wordvec, int hidden, bool initParam)
		{
			_embedW = new Tensor(new int[] { vocab, wordvec });
			if (initParam)
			{
				_embedW.FillRandom(0.01f);
			}
			// Input rows are hidden + wordvec because every step receives HS joined with the word
			// vector.
			_lstmWx = new Tensor(new int[] { hidden + wordvec, 4 * hidden });
			if (initParam)
			{
				_lstmWx.FillRandom(1f / (float)Math.Sqrt(hidden + wordvec));
			}
			_lstmWh = new Tensor(new int[] { hidden, 4 * hidden });
			if (initParam)
			{
				_lstmWh.FillRandom(1f / (float)Math.Sqrt(hidden));
			}
			_lstmB = new Tensor(new int[] { 4 * hidden });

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
				new TimeAffine(_affineW,_affineB)
			};
		}

		public void Reset()
		{
		}

		public Tensor Forward(Tensor x)
		{
			((TimeLSTM)this.WeightedLayers[1]).SetState(this.HS, null);

			var N = x.Shape[0];
			var T = x.Shape[1];
			this._hidden = this.HS.Shape[1];
			var xs = this.WeightedLayers[0].Forward(x);

			var (xsdata, xsOF, xsG) = xs.GetRaw();
			var H = xs.Shape[2];

			var hx = new Tensor(new int[] { N, T, this._hidden + H });
			var (hxXdata, hxOF, hxG) = hx.GetRaw();

			var (hsD, hsOF, hsG) = this.HS.GetRaw();

			// Builds hx[n, t, :hidden] = HS[n] for every t and hx[n, t, hidden:] = embedding of
			// x[n, t]. The HS read has no t term, so the same vector repeats over time. The write
			// cursor follows the same gain scheme as the reads.
			for (var n = 0; n < N; n++)
			{
				for (var t = 0; t < T; t++)
				{
					for (var h = 0; h < this._hidden + H; h++)
					{
						float v;
						if (h < this._hidden)
						{
							v = hsD[hsOF + n * (this._hidden + hsG[0]) + h * hsG[1]];
						}
						else
						{
							v = xsdata[xsOF + n * (T * H + xsG[0]) + t * (H + xsG[1]) + (h - this._hidden) * xsG[2]];
						}
						hxXdata[hxOF] = v;
						hxOF += hxG[2];
					}
					hxOF += hxG[1];
				}
				hxOF += hxG[0];
			}

			var hs1 = ((TimeLSTM)this.WeightedLayers[1]).Forward(hx);
			var ss = new Tensor(new int[] { N, T, this._hidden + this._hidden });

			var (ssD, ssOF, ssG) = ss.GetRaw();

			(hsD, hsOF, hsG) = this.HS.GetRaw();

			var (hs1Data, hs1OF, hs1G) = hs1.GetRaw();
			// Same pattern for the affine input: HS again in the first hidden slots, then the LSTM
			// output for step t.
			for (var n = 0; n < N; n++)
			{
				for (var t = 0; t < T; t++)
				{
					for (var h = 0; h < this._hidden + this._hidden; h++)
					{
						float v = 0;
						if (h < this._hidden)
						{
							v = hsD[hsOF + n * (this._hidden + hsG[0]) + h * hsG[1]];
						}
						else
						{
							v = hs1Data[hs1OF + n * (T * this._hidden + hs1G[0]) + t * (this._hidden + hs1G[1]) + (h - this._hidden) * hs1G[2]];
						}
						ssD[ssOF] = v;
						ssOF += ssG[2];
					}
					ssOF += ssG[1];
				}
				ssOF += ssG[0];
			}
			return this.WeightedLayers[2].Forward(ss);
		}

		public Tensor Backward(Tensor dout)
		{
			var N = dout.Shape[0];
			var T = dout.Shape[1];

			var dss = this.WeightedLayers[2].Backward(dout);

			// Gradient for the HS copy in ss, then for the LSTM output.
			var dhs0 = dss.Sub(new (int, int)[] { (-1, -1), (-1, -1), (-1, this._hidden - 1) });
			var dhs1 = dss.Sub(new (int, int)[] { (-1, -1), (-1, -1), (this._hidden, -1) });

			var dx = this.WeightedLayers[1].Backward(dhs1);
			// The LSTM input gradient splits the same way as hx: the first hidden columns belong
			// to HS, and the rest go back through the embedding.
			var dhs2 = dx.Sub(new (int, int)[] { (-1, -1), (-1, -1), (-1, this._hidden - 1) });

			var dxs = dx.Sub(new (int, int)[] { (-1, -1), (-1, -1), (this._hidden, -1) });
			this.WeightedLayers[0].Backward(dxs);

			var (sumData, sumOF, sumG) = (dhs0 + dhs2).GetRaw();
			Tensor dhs = new Tensor(new int[] { N, this._hidden });
			var (dhsD, dhsOF, dhsG) = dhs.GetRaw();
			// One HS vector was used at all T steps, so its gradients from ss and hx are summed
			// over time. Example: with T = 2, dhs[n, h] = (dhs0 + dhs2)[n, 0, h] + (dhs0 +
			// dhs2)[n, 1, h].
			for (var n = 0; n < N; n++)
			{
				for (var h = 0; h < this._hidden; h++)
				{
					float s = 0;
					for (var t = 0; t < T; t++)
					{
						s = s + sumData[sumOF + n * (T * this._hidden + sumG[0]) + t * (this._hidden + sumG[1]) + h * sumG[2]];
					}
					dhsD[dhsOF + n * (this._hidden + dhsG[0]) + h * dhsG[1]] = s;
				}
			}
			// Adds the LSTM's gradient for its initial state, the third use of HS.
			dhs = dhs + ((TimeLSTM)this.WeightedLayers[1]).DH;
			return dhs;
		}

		public Tensor Generate(Tensor hs, int start, int size)
		{
			((TimeLSTM)this.WeightedLayers[1]).SetState(hs, null);

			var H = hs.Shape[1];

			var sampled = new List<float>();
			var sampleID = start;

			// Viewed as [1,1,H] so it can be read with the same three-axis gain scheme, which
			// assumes a single batch item.
			var oldHS = hs.Reshape(new int[] { 1, 1, H });

			for (var i = 0; i < size; i++)
			{
				var oldxs = new Tensor(new int[] { 1, 1 });
				oldxs.Fill(new float[] { sampleID });
				var xs = this.WeightedLayers[0].Forward(oldxs);

				var (xsData, xsOF, xsG) = xs.GetRaw();
				// Here hidden is the embedding width and H the encoder vector width.
				var hidden = xs.Shape[2];
				var hxD = new Tensor(new int[] { 1, 1, H + hidden });

				var (hxDdata, hxOF, hxG) = hxD.GetRaw();

				var (hsD, hsOF, hsG) = oldHS.GetRaw();
				for (var j = 0; j < H + hidden; j++)
				{
					float v = 0;
					if (j < H)
					{
						v = hsD[hsOF + j * hsG[2]];
					}
					else
					{
						v = xsData[xsOF + (j - H) * xsG[2]];
					}
					hxDdata[hxOF] = v;
					hxOF += hxG[2];
				}

				var hs1D = ((TimeLSTM)this.WeightedLayers[1]).Forward(hxD);

				var (hs1Data, hs1OF, hs1G) = hs1D.GetRaw();

				var outD = new Tensor(new int[] { 1, 1, H + H });

				var (outdD, outOF, outG) = outD.GetRaw();

				(hsD, hsOF, hsG) = oldHS.GetRaw();
				for (var j = 0; j < H + H; j++)
				{
					float v = 0;
					if (j < H)
					{
						v = hsD[hsOF + j * hsG[2]];
					}
					else
					{
						v = hs1Data[hs1OF + (j - H) * hs1G[2]];
					}
					outdD[outOF] = v;
					outOF += outG[2];
				}
				Tensor outD2 = this.WeightedLayers[2].Forward(outD);
				// The first item of Max over this position's scores becomes the next input id and
				// is recorded; start itself is not recorded.
				sampleID = outD2.Sub(new (int, int)[] { (0, 0), (0, 0), (-1, -1) }).Max().Item1;
				sampled.Add(sampleID);
			}
			var s = new Tensor(new int[] { Enumerable.Count(sampled) });
			s.Fill(sampled.ToArray());
			return s;
		}
	}
}
