/*
 * Provides a shared random source and two vector helpers. Softmax1 turns a one-dimensional tensor
 * into probabilities, and Choose draws an index from such a vector using MathUtil.Random.
 */
using System;
using System.Linq;

namespace com.garvilin.Common.NN
{
    public class MathUtil
    {
        static MathUtil()
        {
            // Created once by the static constructor, so every caller shares one generator and its
            // FixSeed behaviour.
            Random = new RandomGenerator();
        }

        public static RandomGenerator Random { get; set; }


        public static Tensor Softmax1(Tensor x)
        {
            var res = new Tensor(new[] { x.Shape[0] });

            // 計算
            var (rawResult, posResult, stepResult) = res.GetRaw();
            var (rawX, posX, stepX) = x.GetRaw();

            // Subtracting the maximum keeps every exponent at or below 0. Example: x = [1, 2, 3]
            // gives exp of -2, -1 and 0, about 0.135, 0.368 and 1, summing to 1.503, so the result
            // is about 0.090, 0.245, 0.665.
            var max = x.Max().value;
            float[] tres = new float[x.Shape[0]];

            float sum = 0;
            for (int r = 0; r < x.Shape[0]; r++)
            {
                // 計算先にmaxを引いて、数値オーバーフローを避ける
                var re = (float)Math.Exp((rawX[posX] - max));
                tres[r] = re;
                sum += re;

                posX += stepX[0];
            }

            for (int r = 0; r < x.Shape[0]; r++)
            {
                rawResult[posResult] = tres[r] / sum;
                posResult += stepResult[0];
            }

            return res;
        }

        /// <summary>
        /// visibled probability
        /// あんまり難しく考えないでいいかもしれない
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static int Choose(Tensor p)
        {
            var r = Random.GetRandomFloat();
            var result = 0;
            var cnt = 0f;
            var (raw, pos, step) = p.GetRaw();
            // Walks the running sum until it reaches r in [0,1). E.g. p = [0.2, 0.5, 0.3] with r =
            // 0.6 gives 0.2, then 0.7 ≥ 0.6, so the result is index 1. If the sum never reaches r,
            // 0 is returned.
            for (int n = 0; n < p.Shape[0]; n++)
            {
                var c = raw[pos];
                cnt += c;
                if (cnt >= r)
                {
                    result = n; break;
                }
                pos += step[0];
            }
            return result;
        }
    }
}
