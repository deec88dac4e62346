/*
 * Computes softmax cross-entropy over a (batch, time, vocabulary) score tensor with integer label
 * IDs, skipping positions whose label is -1. Forward flattens batch and time into rows, keeps the
 * probabilities, labels and a 0/1 mask, and averages the loss over unmasked positions. Backward
 * reuses these to give (y minus one-hot) divided by that count. It zeroes masked rows and reshapes
 * the result to the input shape.
 */
using System;
using System.Linq;

namespace com.garvilin.Common.NN
{
    public class TimeSoftmaxWithLoss : ILastLayer
    {
        float _loss;
        Tensor _y;
        public Tensor _t;

        private int ignoreLabel = -1;
        public Tensor _mask;

        int _batch;
        int _time;
        int _input;

        public float Forward(Tensor x, Tensor t)
        {
            //batchから3次元のマスクを取得する
            _mask = t.Map(n => n == ignoreLabel ? 0 : 1);

            _batch = x.Shape[0];
            _time = x.Shape[1];
            _input = x.Shape[2];

            //処理しやすいようにxとtを処理
            x = x.Reshape(new[] { _batch * _time, _input });
            t = t.Reshape(new[] { _batch * _time });
            _t = t;

            //maskをReshap (バッチだそうです)
            _mask = _mask.Reshape(new[] { _batch * _time });

            //xのsoftmax
            _y = SoftmaxWithLoss.Softmax(x);

            //これからsumを行うための保存場所
            var res = new Tensor(new int[] { _batch * _time });

            //yで正解ラベルがあるものだけを保存
            //計算
            var (rawT, posT, stepT) = t.GetRaw();

            var (rawRes, posRes, stepRes) = res.GetRaw();
            var (rawY, posY, stepY) = _y.GetRaw();

            for (int i = 0; i < _batch * _time; i++)
            {
                int n = (int)rawT[posT];
                // Ignored positions get probability 1, so log gives 0 for them in the next loop.
                rawRes[posRes] = n == ignoreLabel ? 1f : rawY[posY + i * (_y.Shape[1] + stepY[0]) + n * stepY[1]];

                posT += stepT[0];
                posRes += stepRes[0];
            }

            // lrを適用後走査
            var (rawMask, posMask, stepMask) = _mask.GetRaw();
            (rawRes, posRes, stepRes) = res.GetRaw();

            for (int i = 0; i < _batch * _time; i++)
            {
                var n = rawRes[posRes];
                n = (float)Math.Log(n) * rawMask[posMask];
                rawRes[posRes] = n;
                posMask += stepMask[0];
                posRes += stepRes[0];

            }

            // E.g. labels [2, -1] with y[0][2] = 0.5 give logs [-0.693, 0] and a mask sum of 1, so
            // the loss is 0.693.
            _loss = -res.Sum() / _mask.Sum();

            return _loss;
        }

        public Tensor Backward()
        {
            // dx is the same tensor as _y, so subtracting 1 changes the stored probabilities. Each
            // Backward therefore expects its own preceding Forward.
            var dx = _y;
            var (rawT, posT, stepT) = _t.GetRaw();

            for (int i = 0; i < _batch * _time; i++)
            {
                var n = rawT[posT];
                var (rawdx, posdx, stepdx) = dx.GetRaw();
                if ((int)n != ignoreLabel)
                    rawdx[posdx + i * (dx.Shape[1] + stepdx[0]) + (int)n * stepdx[1]] -= 1;
                posT += stepT[0];
            }

            //適用とかしてあるみたいだけど意味わからん
            dx /= _mask.Sum();

            // mask
            var (rawMask, posMask, stepMask) = _mask.GetRaw();
            // Every row of this (vocabulary, rows) tensor is a copy of the mask. Transposing gives
            // a (rows, vocabulary) tensor whose row i is all mask[i], so the Hadamard product
            // zeroes whole ignored rows.
            var mask = new Tensor(new int[] { dx.Shape[1], dx.Shape[0] });
            var (rawmask, posmask, stepmask) = mask.GetRaw();
            for (int r = 0; r < mask.Shape[0]; r++)
                Array.Copy(rawMask, 0, rawmask, r * mask.Shape[1], mask.Shape[1]);

            mask = mask.Transpose(new[] { 1, 0 });

            dx = Tensor.HadamardProduct(dx, mask).Reshape(new[] { _batch, _time, _input });

            return dx;
        }



    }
}
