/*
 * Final layer for classification with one-hot targets. Forward turns each row of scores into
 * probabilities, stores them with the targets, and returns the mean cross-entropy. Backward
 * returns (y - t) divided by the batch size, the gradient of that loss with respect to the scores.
 * Softmax and CrossEntropyError are static, so other layers such as TimeSoftmaxWithLoss reuse
 * them; MeanSquaredError is an alternative loss.
 */
using System;
using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    public class SoftmaxWithLoss : ILastLayer
    {
        float _loss;
        Tensor _y;
        public Tensor _t;
        public float Forward(Tensor x, Tensor t)
        {
            _t = t;
            _y = Softmax(x);
            _loss = CrossEntropyError(_y, t);
            return _loss;
        }

        public Tensor Backward()
        {
            // Needs Forward first, and _t must match the shape of _y. E.g. batch 2 with y row
            // [0.7, 0.3] and t row [1, 0] gives [-0.15, 0.15].
            return (_y - _t) * (1f / _t.Shape[0]);
        }


        public static Tensor Softmax(Tensor x)
        {
            // 結果格納場所の作成
            var res = new Tensor(new int[] { x.Shape[0], x.Shape[1] });
            var (rawResult, posResult, stepResult) = res.GetRaw();

            // Row maxima are computed once up front. Subtracting each row's maximum before exp
            // keeps the largest exponent at 0, so exp cannot overflow.
            var (rawValue, posValue, stepValue) = x.MaxRow().value.GetRaw();

            var (rawX, posX, stepX) = x.GetRaw();
            System.Threading.Tasks.Parallel.For(0, x.Shape[0], (int row) =>
            {
                var max = rawValue[row];

                // 数値オーバーを回避するために、xをexp で計算する前にmaxを引いてあげる
                // int64のx[row]を-max するとまたexp で計算するようにするとfloatになってしまう
                // 面倒だからMath.Exp してインスタンス生成してから、生値をとることにした
                var temp = new Tensor(new int[] { 1, x.Shape[1] });
                float sum = 0;
                var (rawTemp, posTemp, stepTemp) = temp.GetRaw();

                for (int col = 0; col < x.Shape[1]; col++)
                {
                    rawTemp[col] = (float)Math.Exp(rawX[posX + row * (x.Shape[1] + stepX[0]) + col * stepX[1]] - max);
                    sum += rawTemp[col];
                }
                for (int col = 0; col < x.Shape[1]; col++)
                {
                    rawResult[posResult + row * x.Shape[1] + col] = rawTemp[col] / sum;
                }
            });



            return res;
        }



        public static float MeanSquaredError(Tensor output, Tensor teacher)
        {
            float result = 0;
            // 後々処理がややこしくならないように、エラー計算はresになんか放り込んで一次元化して計算する

            var res = output - teacher;

            for (int row = 0; row < res.Shape[0]; row++)
            {
                // 行列をまたいで計算になるので、ごめんなさいして行単位で切り出す
                var row1 = res.Sub((row, row));
                // For each row of output minus teacher, the one-row slice is multiplied by itself
                // and the element at the product's start position is added. The total is then
                // halved.
                var row2 = res.Sub((row, row));

                var (raw, pos, _) = (row1 * row2).GetRaw();
                result += raw[pos];
            }

            return 0.5f * result;
        }


        /// <summary>
        /// エントロピー計算
        /// </summary>
        /// <param name="output"></param>
        /// <param name="teacher"></param>
        /// <returns></returns>
        public static float CrossEntropyError(Tensor output, Tensor teacher)
        {
            float result = 0;

            var (rawOutput, posOutput, stepOutput) = output.GetRaw();
            var (rawTeacher, posTeacher, stepTeacher) = teacher.GetRaw();

            for (int row = 0; row < output.Shape[0]; row++)
            {
                for (int col = 0; col < output.Shape[1]; col++)
                {
                    // Adding 1e-7 keeps log finite when a probability is 0. E.g. a target on a
                    // class with probability 0.2 adds about 1.609.
                    result -= rawTeacher[posTeacher] * (float)Math.Log(rawOutput[posOutput] + 1e-7f);

                    posOutput += stepOutput[1];
                    posTeacher += stepTeacher[1];
                }
                posOutput += stepOutput[0];
                posTeacher += stepTeacher[0];
            }

            // Divides by the row count, giving the mean loss per sample.
            return result / output.Shape[0];
        }
    }
}
