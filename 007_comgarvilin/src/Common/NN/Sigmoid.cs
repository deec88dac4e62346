/*
 * Applies the logistic function elementwise to a two-dimensional tensor and back-propagates
 * through it. Forward keeps a copy of its output for Backward, so each Backward must follow the
 * Forward whose output it differentiates. Both passes split the work by row across threads, and
 * each thread writes only its own row of a new dense result.
 */
using System;
using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    public class Sigmoid : ILayer
    {
        Tensor _output;

        public Tensor Forward(Tensor x)
        {
            // Sigmoid
            // y = 1 / (1 + e^(-x))

            // 結果格納場所の作成
            var res = new Tensor(new int[] { x.Shape[0], x.Shape[1] });

            // 並列処理
            var (rawResult, posResult, stepResult) = res.GetRaw();
            var (rawX, posX, stepX) = x.GetRaw();

            System.Threading.Tasks.Parallel.For(0, x.Shape[0], (int row) =>
            {
                for (int col = 0; col < x.Shape[1]; col++)
                {
                    // Input is read through its start position and steps, while the fresh result
                    // is written densely at row*columns+col.
                    rawResult[(row * x.Shape[1]) + col]
                        = (float)(1.0 / (1.0 + Math.Exp(-rawX[posX + (row * (x.Shape[1] + stepX[0])) + (col * stepX[1])])));
                }
           });

            // Stores a clone, so later changes to the returned tensor do not alter the values
            // Backward uses.
            _output = res.Clone();
            return res;
        }

        public Tensor Backward(Tensor dout)
        {
            // Sigmoid 逆伝播
            // 式は良くわからないけども

            // 結果格納場所の作成
            var res = new Tensor(new int[] { dout.Shape[0], dout.Shape[1] });

            var (rawResult, posResult, stepResult) = res.GetRaw();
            var (rawDout, posDout, stepDout) = dout.GetRaw();
            var (rawOutput, posOutput, stepOutput) = _output.GetRaw();

            System.Threading.Tasks.Parallel.For(0, dout.Shape[0], (int row) =>
            {
                for (int col = 0; col < dout.Shape[1]; col++)
                {
                    // Multiplies the incoming gradient by y(1-y). E.g. x = 0 gives y = 0.5 and a
                    // factor of 0.25.
                    rawResult[row * dout.Shape[1] + col]
                        = rawDout[posDout + row * (dout.Shape[1] + stepDout[0]) + col * stepDout[1]]
                            * (1f - rawOutput[posOutput + row * (dout.Shape[1] + stepOutput[0]) + col * stepOutput[1]])
                            * rawOutput[posOutput + row * (dout.Shape[1] + stepOutput[0]) + col * stepOutput[1]];
                }
            });

            return res;
        }
    }
}
