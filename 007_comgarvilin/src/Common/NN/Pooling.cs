/*
 * Max pooling over (N, C, H, W) tensors, built on im2col. Forward reshapes the windows so that
 * each row holds one channel of one window, then takes each row's maximum and records which column
 * won. Backward places each upstream gradient at that column and folds the rows back into image
 * shape with col2im. Forward must run before Backward, which reuses the saved input shape and
 * argmax.
 */
namespace com.garvilin.Common.NN
{
	public class Pooling : ILayer
    {
        private int _poolHeight;
        private int _poolWidth;
        private int _stride;
        private int _padding;
        private Tensor _x;
        private Tensor _argMax;

        public Pooling(int poolHeight, int poolWidth, int stride, int padding)
        {
            _poolHeight = poolHeight;
            _poolWidth = poolWidth;
            _stride = stride;
            _padding = padding;
        }

        public Tensor Forward(Tensor inputData)
        {
            int nSize = inputData.Shape[0];
            int channel = inputData.Shape[1];
            int height = inputData.Shape[2];
            int width = inputData.Shape[3];
            // For example, height 4, pool 2 and stride 2 give 1 + 2 / 2 = 2.
            int oH = 1 + (height - _poolHeight) / _stride;
            int oW = 1 + (width - _poolWidth) / _stride;
            // The reshape splits each im2col row of C * poolHeight * poolWidth values into C rows
            // of poolHeight * poolWidth values.
            var col = ImageHelper.im2col(inputData, _poolHeight, _poolWidth, _stride, _padding)
                .Reshape(new[] { nSize * oH * oW * channel, _poolHeight * _poolWidth });

            _x = inputData;
            // MaxRow returns, for each row, the index of the winning column and the maximum value.
            var (argMax, resultTensor) = col.MaxRow();
            _argMax = argMax;

            // Rows run by image, window row, window column and channel, so the result is reshaped
            // to (N, oH, oW, C) and channels are then moved to axis 1.
            return resultTensor.Reshape(new[] { nSize, oH, oW, channel }).Transpose(new[] { 0, 3, 1, 2 });
        }

        public Tensor Backward(Tensor dout)
        {
            // Puts dout in the same (N, oH, oW, C) order as the argmax rows.
            dout = dout.Transpose(new[] { 0, 2, 3, 1 });
            var poolSize = _poolHeight * _poolWidth;
            Tensor dMax = new Tensor(new[] { dout.Size[0], poolSize });

            var doutReshaped = dout.Reshape(new[] { dout.Size[0] });
            var dMaxRaw = dMax.GetRaw();
            var doutRaw = doutReshaped.GetRaw();
            var argMaxRaw = _argMax.GetRaw();
            var dM = dMaxRaw.value;
            var dOut = doutRaw.value;
            var argMax = argMaxRaw.value;
            for (int i = 0; i < _argMax.Size[0]; i++)
            {
                // Only the maximum position of each window receives the gradient; the other
                // positions stay zero.
                dM[i * poolSize + (int)argMax[i]] = dOut[i];
            }

            var dCol = ImageHelper.col2im(dMax.Reshape(new[] { dout.Shape[0] * dout.Shape[1] * dout.Shape[2], dout.Shape[3] * _poolHeight * _poolWidth }), _x.Shape, _poolHeight, _poolWidth, _stride, _padding);
            return dCol;
        }
    }
}
