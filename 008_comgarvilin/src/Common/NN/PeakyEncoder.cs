/*
 * Encodes token id sequences into one vector per batch item. The embedding feeds an LSTM, the full
 * output is kept, and only its last time step is returned. Backward writes the incoming gradient
 * into the last step of a new tensor shaped like the kept output, then passes it back through the
 * LSTM and the embedding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.NN
{
	public class PeakyEncoder : IWeightedLayer
	{
		private Tensor _embedW;
		private Tensor _lstmWx;
		private Tensor _lstmWh;
		private Tensor _lstmB;
		private Tensor _hs;

		public IWeightedLayer[] WeightedLayers { get; set; }
		public IList<Tensor> W { get; set; } = new List<Tensor>();
		public IList<Tensor> B { get; set; } = new List<Tensor>();
		public IList<Tensor> DW { get; set; } = new List<Tensor>();
		public IList<Tensor> DB { get; set; } = new List<Tensor>();

		public PeakyEncoder(int vocab, int wordvec, int hidden, bool initParam)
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

			WeightedLayers = new IWeightedLayer[]
			{
				new TimeEmbedding(_embedW),
				new TimeLSTM(_lstmWx,_lstmWh, _lstmB, false),
			};
		}

		public void Reset()
		{
		}

		public Tensor Forward(Tensor x)
		{
			foreach(var l in this.WeightedLayers)
			{
				x = l.Forward(x);
			}
			// Kept so Backward knows the full output shape; Backward must follow Forward.
			this._hs = x;
			return this._hs.Sub(new (int, int)[] { (-1, -1), (this._hs.Shape[1] - 1, this._hs.Shape[1] - 1), (-1 ,-1) });
		}

		public Tensor Backward(Tensor dout)
		{
			var dhs = new Tensor(this._hs.Shape);
			// Only the last step gets the incoming gradient because only that step was returned by
			// Forward.
			dout.CopyTo(dhs.Sub(new (int, int)[] { (-1, -1), (dhs.Shape[1] - 1, dhs.Shape[1] - 1), (-1, -1) }));
			dout = dhs;

			foreach (var l in this.WeightedLayers.Reverse())
			{
				dout = l.Backward(dout);
			}
			return dout;
		}
	}
}
