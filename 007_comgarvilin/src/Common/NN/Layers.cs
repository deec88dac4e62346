/*
 * Fully connected layers that multiply the input by W[0] and add B[0] to every row. Backward
 * derives input, weight and bias gradients from the input kept by Forward, so Forward must run
 * first, and it replaces DW[0] and DB[0] rather than summing into them. TimeAffine applies the
 * same step to every time position of a three-dimensional batch.
 */
namespace com.garvilin.Common.NN
{
    using System.Collections.Generic;

    public class Affine : IWeightedLayer
    {
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        private Tensor _x;
        private int[] _shape;
        public Affine(Tensor w, Tensor b)
        {
            W.Add(w);
            B.Add(b);
            DW.Add(new Tensor(w.Shape));
            DB.Add(new Tensor(b.Shape));
        }

        public Tensor Forward(Tensor x)
        {
            _shape = x.Shape;
            // Inputs with more than two dimensions are flattened to rows by their first dimension;
            // the original shape is kept so Backward can restore dx.
            if (_shape.Length > 2) { x = x.Reshape(x.Shape[0], x.Size[0] / x.Shape[0]); }
            _x = x.Clone();
            var y = x * W[0];
            var b = new Tensor(y.Shape);
            b.FillRow(B[0]);
            return y + b;
        }

        public Tensor Backward(Tensor dout)
        {
            var dx = (dout * W[0].Transpose(1, 0));
            // Weight gradient is transposed input times dout, bias gradient the column sums of
            // dout, since the bias was added to each row.
            DW[0] = _x.Transpose(1, 0) * dout;
            DB[0] = dout.SumColumn();
            if (_shape.Length > 2) { dx = dx.Reshape(_shape); }
            return dx;
        }

        public void Reset() { }
    }

    public class TimeAffine : IWeightedLayer
    {
        public Tensor _x;
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();

        public TimeAffine(Tensor w, Tensor b)
        {
            W.Add(w);
            B.Add(b);
            DW.Add(new Tensor(W[0].Shape));
            DB.Add(new Tensor(B[0].Shape));
        }

        public Tensor Forward(Tensor x)
        {
            var n = x.Shape[0];
            var t = x.Shape[1];
            var d1 = x.Shape[2];
            var d2 = W[0].Shape[1];
            _x = x;
            // Folding batch and time into rows lets one product cover all steps: N=2, T=3, D=4
            // with a 4x5 weight gives 6x4 times 4x5, reshaped to 2x3x5.
            var z = x.Reshape(n * t, d1) * W[0];
            var y = new Tensor(z.Shape);
            y.FillRow(B[0]);
            return (z + y).Reshape(n, t, d2);
        }

        public Tensor Backward(Tensor dout)
        {
            var n = _x.Shape[0];
            var t = _x.Shape[1];
            // Here d1 is the output width and d2 the input width, the reverse of Forward's names.
            var d1 = dout.Shape[2];
            var d2 = _x.Shape[2];
            dout = dout.Reshape(n * t, d1);
            var x = _x.Reshape(n * t, d2);
            DB[0] = dout.SumColumn();
            DW[0] = x.Transpose(1, 0) * dout;
            var dx = dout * W[0].Transpose(1, 0);
            return dx.Reshape(n, t, d2);
        }

        public void Reset() { }
    }
}
