/*
 * Supplies normal, integer and float random numbers. The source is System.Random, or, when the
 * static FixSeed is set, two linear congruential sequences that restart from the same keys in each
 * instance, so runs repeat. Normal draws advance key1, while integer and float draws advance key2,
 * so one kind of draw never shifts the other.
 */
using System;


namespace com.garvilin.Common.NN
{
    public class RandomGenerator
    {
        /// <summary>
        /// 再実行における数値の一致を行うためのフラグ
        /// </summary>
        public static bool FixSeed { get; set; }

        /// <summary>
        /// mono RNGUtil.cs
        /// などを参考
        /// FixSeed 時に使用する
        /// </summary>
        uint key1 = 100;
        /// <summary>
        /// Both keys start at 100 in every instance, so with FixSeed two generators produce
        /// identical sequences.
        /// </summary>
        uint key2 = 100;
        uint rand1()
        {
            // 64-bit arithmetic keeps the multiply from overflowing before the modulo. The result
            // stays below 2147483647, so it fits both uint and int.
            key1 = (uint)((key1 * 1103515245UL + 12345UL) % 2147483647UL);
            return (key1);
        }
        uint rand2()
        {
            key2 = (uint)((key2 * 1103515245UL + 12345UL) % 2147483647UL);
            return (key2);
        }

        /// <summary>
        /// 計算式基準値取得
        /// Box–Muller method (ボックス・ミュラー法による標準正規分布)
        /// Random.NextDoubleを使用しているものが多いが、範囲が0-1となっており、0.00000 - 0.99999 なので
        /// Math.Logで-∞に吹っ飛んだり、2*Log(0) 等も発生するので、strictfp で実験するまで
        /// とりあえず、ランダムは0-intMaxで発生するため、floatに変換する処理を作ることにした
        /// 0.00001 - 深層学習の精度向上のための新しい初期化手法Fixup 
        /// を、良く理解に時間がかかったので、参考にしてもどうにもならなかった
        /// </summary>
        /// <returns></returns>
        public float GetStandardRandom()
        {
            double r1, r2;
            if (FixSeed)
            {
                // Dividing by the modulus maps each draw into [0,1). E.g. r1 = 0.5 and r2 = 0 give
                // sqrt(-2 ln 0.5) · cos 0 ≈ 1.177.
                r1 = (double)rand1() / 2147483647;
                r2 = (double)rand1() / 2147483647;

                return (float)(Math.Sqrt(-2.0d * Math.Log(r1)) * Math.Cos(2.0 * Math.PI * r2));
            }
            else
            {
                var r01 = _random.NextDouble();
                var r02 = _random.NextDouble();

                return (float)(Math.Sqrt(-2.0d * Math.Log(r01)) * Math.Cos(2.0 * Math.PI * r02));
            }
        }


        /// <summary>
        /// INTの数値を作るのを省略するため
        /// </summary>
        /// <returns></returns>
        public int GetRandomInt()
        {
            if (FixSeed)
            {
                return (int)rand2();
            }
            else
            {
                return _random.Next();
            }
        }



        /// <summary>
        /// FLOATの数値を作るのを省略するため
        /// </summary>
        /// <returns></returns>
        public float GetRandomFloat()
        {
            if (FixSeed)
            {
                // The result lies in [0,1), matching the range of NextDouble in the other branch.
                return (float)rand2() / 2147483647;
            }
            else
            {
                return (float)_random.NextDouble();
            }
        }

        private Random _random = new Random();
    }
}
