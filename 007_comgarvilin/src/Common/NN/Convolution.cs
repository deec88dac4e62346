/*
 * Convolves an input (n,c,h,w) with filters W[0] (fn,c,fh,fw) by unrolling patches with
 * ImageHelper.im2col and doing one matrix product, adds B[0] per filter, and returns
 * (n,fn,outh,outw). Backward reads the input, patches and reshaped filters cached by Forward.
 */
using System.Collections.Generic;
namespace com.garvilin.Common.NN
{
    public class Convolution : IWeightedLayer
    {
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();
        private Tensor _x;
        public Tensor Column { get; set; }
        public Tensor ColumnW { get; set; }
        private int _stride, _padding;

        public Convolution(Tensor weight, Tensor bias, int stride, int padding)
        {
            W.Add(weight);
            B.Add(bias);
            DW.Add(new Tensor(weight.Shape));
            DB.Add(new Tensor(bias.Shape));
            _stride = stride;
            _padding = padding;
        }
        public Tensor Forward(Tensor inputData)
        {
            int fn = W[0].Shape[0];
            int c= W[0].Shape[1];
            int fh = W[0].Shape[2];
            int fw = W[0].Shape[3];

            int n = inputData.Shape[0];
            int c4 = inputData.Shape[1];
            int h = inputData.Shape[2];
            int w = inputData.Shape[3];

            // Integer division truncates: h=28, padding 0, fh=5, stride 1 gives 24; h=7, fh=3,
            // stride 2 gives 1 + 4/2 = 3.
            int outh = 1 + (h + 2 * _padding - fh) / _stride;
            int outw = 1 + (w + 2 * _padding - fw) / _stride;

            _x = inputData;
            Column = ImageHelper.im2col(inputData, fh, fw, _stride, _padding);

            // Each filter becomes a column, (fn, c*fh*fw) transposed to (c*fh*fw, fn), so
            // Column*ColumnW yields one row per output position and one column per filter.
            ColumnW = W[0].Reshape(new int[] { fn, c * fh * fw }).Transpose(new int[] { 1, 0 });

            Tensor o = Column * ColumnW;
            Tensor bs = new Tensor(o.Shape);
            // bs repeats B[0] on every row so each output position gets the bias.
            bs.FillRow(B[0]);
            Tensor o2 = o + bs;
            var oo = o2.Reshape(new int[] { n, outh, outw, fn })
                     .Transpose(new int[] { 0, 3, 1, 2 });

            return oo;
        }
        public Tensor Backward(Tensor dout)
        {
            int fn = W[0].Shape[0];
            int c = W[0].Shape[1];
            int fh = W[0].Shape[2];
            int fw = W[0].Shape[3];

            // The shape argument reads dout before the assignment, so Shape[0]*Shape[2]*Shape[3]
            // is n*outh*outw of the incoming (n,fn,outh,outw) gradient.
            dout = dout.Transpose(new int[] { 0, 2, 3, 1 }).Reshape(new int[]{dout.Shape[0] * dout.Shape[2] * dout.Shape[3], fn});
            // DB[0] and DW[0] are replaced, not accumulated, on each Backward.
            DB[0] = dout.SumColumn();
            DW[0]=Column.Transpose(new int[] { 1, 0 }) * dout;
            DW[0] = DW[0].Transpose(new int[] { 1, 0 }).Reshape(new int[] { fn, c, fh, fw });

            Tensor dimg = dout * ColumnW.Transpose(new int[] { 1, 0 });
            Tensor img = ImageHelper.col2im(dimg, _x.Shape, fh, fw, _stride, _padding);

            return img;
        }
        public void Reset() { }
    }
}
