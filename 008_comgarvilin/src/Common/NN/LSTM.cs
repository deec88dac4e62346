/*
 * Computes one time step of an LSTM cell for a batch, and its gradient. Forward takes the input
 * and the previous hidden and cell states, and keeps them and the four gate activations in
 * properties. Backward reads that saved state, so each Backward needs the Forward of the same step
 * just before it. W holds Wx then Wh, and B holds one bias of width 4 × hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace com.garvilin.Common.NN
{

	public class LSTM : IWeightedLayerTime
	{
		/// <summary>
		/// Positions of Wx and Wh in W and DW.
		/// </summary>
		public const int _wx = 0;
		public const int _wh = 1;

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor X { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor hprev { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor cprev { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor hnext { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor cnext { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor f { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor g { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor i { get; set; }

		/// <summary>
		/// int[2];
		/// </summary>
		public Tensor o { get; set; }

		public IList<Tensor> W { get; set; } = new List<Tensor>();

		public IList<Tensor> B { get; set; } = new List<Tensor>();

		public IList<Tensor> DW { get; set; } = new List<Tensor>();

		public IList<Tensor> DB { get; set; } = new List<Tensor>();

		public LSTM(Tensor wx, Tensor wh, Tensor b)
		{
			// 重みと偏りパラメータの初期化
			this.W.Add(wx);
			this.W.Add(wh);
			this.B.Add(b);

			// 各勾配は形状維持、初期化
			this.DW.Add(new Tensor(wx.Shape));
			this.DW.Add(new Tensor(wh.Shape));
			this.DB.Add(new Tensor(b.Shape));

		}

		public Tensor[] Forward(Tensor x, Tensor[] prev)
		{
			this.X = x;
			this.hprev = prev[0];
			this.cprev = prev[1];

			var batch = this.hprev.Shape[0];
			var hidden = this.hprev.Shape[1];


			// Copies the bias into every batch row so it can be added to the two matrix products.
			var Bdata = new Tensor(new int[] { batch, 4 * hidden });
			Bdata.FillRow(this.B[0]);

			var A = (x * this.W[0]) + (this.hprev * this.W[1]) + Bdata;

			// Columns of A are cut into four blocks of width hidden in the order f, g, i, o, and
			// Backward fills dA in the same order. Sigmoid goes to f, i and o, and tanh to g.
			this.f = A.Sub(new (int, int)[] { (-1, -1), (0, hidden - 1) });
			this.g = A.Sub(new (int, int)[] { (-1, -1), (hidden, (hidden * 2) - 1) });
			this.i = A.Sub(new (int, int)[] { (-1, -1), ((hidden * 2), (hidden * 3) - 1) });
			this.o = A.Sub(new (int, int)[] { (-1, -1), ((hidden * 3), (hidden * 4) - 1) });

			this.f = this.f.Map((float v)=> { return (float)(1.0d / (1.0d + Math.Exp(-v))); });
			this.g = this.g.Map((float v) => { return (float)(Math.Tanh(v));});
			this.i = this.i.Map((float v) => { return (float)(1.0d / (1.0d + Math.Exp(-v))); });
			this.o = this.o.Map((float v) => { return (float)(1.0d / (1.0d + Math.Exp(-v))); });

			// New cell = forget gate times old cell plus g times input gate; new hidden = output
			// gate times tanh of the new cell.
			this.cnext = Tensor.HadamardProduct(this.f,this.cprev) + Tensor.HadamardProduct(this.g,this.i);
			this.hnext = Tensor.HadamardProduct(this.o, this.cnext.Map((float v) => { return (float)(Math.Tanh(v)); }));

			return new Tensor[] { this.hnext, this.cnext };
		}

		public Tensor[] Backward(Tensor[] next)
		{
			var dh_next = next[0];
			var dc_next = next[1];

			var N = dh_next.Shape[0];
			var H = dh_next.Shape[1];


			var tanhcnext = this.cnext.Map((float v) => { return (float)(Math.Tanh(v)); });
			// Gradient reaching the cell: the incoming cell gradient plus the share from the
			// hidden output through o and the tanh derivative 1 − tanh².
			var ds = dc_next + Tensor.HadamardProduct(Tensor.HadamardProduct(dh_next, this.o), tanhcnext.Map((float v)=> { return 1 - (v*v); }));

			// dfx is the gradient for the previous cell state and is returned third.
			var dfx = Tensor.HadamardProduct(ds , this.f);
			var dgx = Tensor.HadamardProduct(ds , this.g);
			var dpf = Tensor.HadamardProduct(ds,this.cprev);
			var dox = Tensor.HadamardProduct(dh_next , tanhcnext);
			var dix = Tensor.HadamardProduct(ds, this.i);

			// After these products dgx holds the gradient of the i block's pre-activation
			// (ds·g·i(1−i)) and dix that of the g block (ds·i·(1−g²)), which is why dix goes to
			// the second block of dA and dgx to the third.
			dgx = Tensor.HadamardProduct(dgx , Tensor.HadamardProduct(this.i,this.i.Map((float v) =>{ return 1 - v; })));
			dpf = Tensor.HadamardProduct(dpf , Tensor.HadamardProduct(this.f,this.f.Map((float v) => { return 1 - v; })));
			dox = Tensor.HadamardProduct(dox, Tensor.HadamardProduct(this.o, this.o.Map((float v) => { return 1 - v; })));
			dix = Tensor.HadamardProduct(dix, this.g.Map((float v) => { return 1 - (v*v); }));

			var dA = new Tensor(new int[] { N, H * 4 });
			dpf.CopyTo(dA.Sub(new (int, int)[] { (-1,-1),(0,H-1) }));
			dix.CopyTo(dA.Sub(new (int, int)[] { (-1, -1), (H, (H * 2) - 1) }));
			dgx.CopyTo(dA.Sub(new (int, int)[] { (-1, -1), ((H * 2), (H * 3) - 1) }));
			dox.CopyTo(dA.Sub(new (int, int)[] { (-1, -1), ((H * 3), (H * 4) - 1) }));

			// Weight and bias gradients replace the previous contents of DW and DB rather than
			// adding to them.
			this.DW[1] = (this.hprev.Transpose(new int[] { 1, 0 }) * dA);
			this.DW[0] = (this.X.Transpose(new int[] { 1, 0 }) * dA);

			this.DB[0] = dA.SumColumn();

			var dx = dA * this.W[0].Transpose(new int[] { 1, 0 });
			var dh_prev = dA * this.W[1].Transpose(new int[] { 1, 0 });

			// Returns gradients for x, the previous hidden state and the previous cell state, in
			// that order.
			return new Tensor[] { dx, dh_prev, dfx };
		}


	}
}
