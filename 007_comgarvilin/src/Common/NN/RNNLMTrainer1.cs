/*
 * Trains and evaluates an RNN language model on a corpus of word IDs. Init builds input and target
 * sequences in which each target is the next word, and sizes the network from the vocabulary.
 * Learn cuts those sequences into batchSize parallel streams of timeSize steps, gets gradients
 * from the network, clips them by their combined norm, applies SGD and logs perplexity. Stop sets
 * a flag that Learn checks at the start of each iteration. Evaluate runs a similar streaming
 * scheme over the test corpus and logs the mean perplexity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.NN
{
    public class RNNLMTrainer1 : ITrainer
    {
        private PTBLoader _loader;
        private RNNLM1 _network;
        /// <summary>
        /// Written by Stop and read by the Learn loop; volatile makes the write visible to the loop
        /// when the two run on different threads.
        /// </summary>
        private volatile bool _end = false;

        private const int batchSize = 20;       // バッチサイズ
        private const int wordVec = 100;        // 単語ベクトル数
        private const int hidden = 100;         // 隠れ層数
        private const int maxEpoch = 6;        // エポック数
        private const int timeSize = 35;       // バッチの列数
        private int copusSize;       // コーパスのサイズ
        /// <summary>
        /// SGD step size, applied after ClipGrads has capped the combined gradient norm at
        /// _maxGrad.
        /// </summary>
        private float _rate = 20;
        private float _maxGrad = 0.25f;     // 最大L2ノルム

        private List<float> _copus;


        private Tensor _xs;      // ニューラルネットワークの入力
        private Tensor _ts;      // ニューラルネットワークの出力

        public async Task Init(INeuralNetwork network, ILoader loader, bool initParam)
        {
            _loader = (PTBLoader)loader;

            // When initParam is false, the corpus tensors and copusSize keep the values from an
            // earlier Init, and Learn depends on them.
            if (initParam)
            {
                copusSize = _loader.TrainCorpus.Count();
                _xs = new Tensor(new int[] { copusSize - 1 });
                _ts = new Tensor(new int[] { copusSize - 1 });

                _copus = _loader.TrainCorpus.GetRange(0, copusSize);
                // xs holds words 0..n-2 and ts holds words 1..n-1, so ts[i] is the word after
                // xs[i]; a corpus of [5, 8, 2] gives xs [5, 8] and ts [8, 2].
                _xs.Fill(_copus.GetRange(0, copusSize - 1).ToArray());
                _ts.Fill(_copus.GetRange(1, copusSize - 1).ToArray());
            }

            int wordNum = _loader.ID2Word.Count();

            _network = (RNNLM1)network;
            _network.Init(wordNum, wordVec, hidden, initParam);
            await Task.FromResult<Object>(null);
        }

        public void Learn()
        {
            var optimizer = new OptimizerSDG(_rate);

            // k is the time position shared by all streams; it grows by timeSize per iteration and
            // is never reset, so it carries over into later epochs, and the modulo in dataIdx
            // wraps it around the data.
            int k = 0;

            int dataSize = copusSize - 1;
            // Iterations per epoch; a dataSize of 14000 gives 14000 / (20 * 35) = 20.
            int maxIter = dataSize / (batchSize * timeSize);

            // ループ回数
            int epochCount = 0;

            float totalLoss = 0;
            int lossCount = 0;

            List<double> ppls = new List<double>();


            Tensor xInput = new Tensor(new int[] { batchSize, timeSize });
            Tensor tInput = new Tensor(new int[] { batchSize, timeSize });
            var (xinputArray, _, _) = xInput.GetRaw();
            var (xsArray, _, _) = _xs.GetRaw();
            var (tinputArray, _, _) = tInput.GetRaw();
            var (tsArray, _, _) = _ts.GetRaw();

            for (int epoch = 0; epoch < maxEpoch; ++epoch)
            {

                for (int iters = 0; iters < maxIter; ++iters)
                {
                    if (_end == true)
                    {
                        // The flag is cleared before returning so that a later Learn call is not
                        // stopped at once.
                        _end = false;
                        return;
                    }

                    // Each batch row reads from its own start point, spaced jump apart; with a
                    // dataSize of 14000, jump is 700, so at k = 0 row 1 starts at index 700.
                    int jump = dataSize / batchSize;

                    for (int i = 0; i < timeSize; ++i)
                    {
                        for (int j = 0; j < batchSize; ++j)
                        {
                            // Batch tensors are row-major [batchSize, timeSize], so row j, column
                            // i sits at j * timeSize + i.
                            int xyIdx = j * timeSize + i;
                            int dataIdx = (j * jump + k) % dataSize;
                            xinputArray[xyIdx] = xsArray[dataIdx];
                            tinputArray[xyIdx] = tsArray[dataIdx];
                        }
                        k++;
                    }


                    // 勾配を求め、更新
                    var (dws, dbs) = _network.Gradient(xInput, tInput);
                    (dws, dbs) = RemoveDuplicate(dws, dbs);

                    ClipGrads(dws, dbs);
                    optimizer.Update(_network, dws, dbs);

                    totalLoss += _network.LastLoss;
                    lossCount++;

                    // totalLoss and lossCount are reset right after logging, so this is the
                    // perplexity of the current iteration alone.
                    var ppl = Math.Exp(totalLoss / lossCount);
                    ppls.Add(ppl);
                    LogWriter.Instance.Out(string.Format("| epoch{0} | iter {1} / {2} | perplexity {3}", epochCount + 1, iters + 1, maxIter, ppl), LogWriter.LogLevel.DEBUG);

                    totalLoss = 0;
                    lossCount = 0;
                }
                epochCount++;
            }
        }

        public void Stop()
        {
            _end = true;
        }

        public void Evaluate()
        {
            _network.Reset();

            List<float> testCorpus = _loader.TestCorpus;
            int testDataSize = _loader.TestCorpus.Count();
            testDataSize = 10000;

            // This local batchSize of 10 hides the class constant of 20 for the rest of the
            // method; timeSize copies the constant of 35.
            int batchSize = 10;
            int timeSize = RNNLMTrainer1.timeSize;
            Tensor _testxs = new Tensor(new int[] { testDataSize });
            Tensor _testts = new Tensor(new int[] { testDataSize });

            _testxs.Fill(testCorpus.GetRange(0, testDataSize - 1).ToArray());
            _testts.Fill(testCorpus.GetRange(1, testDataSize - 1).ToArray());

            float totalLoss = 0;

            // With a testDataSize of 10000, iters = 9999 / (10 * 35) = 28 and jump = 9999 / 10 =
            // 999, so stream j in iteration iter starts at iter * 35 + j * 999.
            int iters = (testDataSize - 1) / (batchSize * timeSize);

            int jump = (testDataSize - 1) / batchSize;


            Tensor testxInput = new Tensor(new int[] { batchSize, timeSize });
            Tensor testtInput = new Tensor(new int[] { batchSize, timeSize });
            var (testxinputArray, _, _) = testxInput.GetRaw();
            var (testxsArray, _, _) = _testxs.GetRaw();
            var (testtinputArray, _, _) = testtInput.GetRaw();
            var (testtsArray, _, _) = _testts.GetRaw();

            for (int iter = 0; iter < iters; ++iter)
            {
                int offset = iter * timeSize;
                int[] batchOffsets = new int[batchSize];

                for (int i = 0; i < batchSize; ++i)
                {
                    batchOffsets[i] = offset + i * jump;
                }

                for (int i = 0; i < timeSize; ++i)
                {
                    for (int j = 0; j < batchSize; ++j)
                    {
                        int xyIdx = j * timeSize + i;
                        int dataIdx = (batchOffsets[j] + i) % testDataSize;
                        testxinputArray[xyIdx] = testxsArray[dataIdx];
                        testtinputArray[xyIdx] = testtsArray[dataIdx];
                    }
                }

                totalLoss += _network.Loss(testxInput, testtInput);
            }

            // Perplexity is exp of the mean loss over the iters batches.
            double ppl = Math.Exp(totalLoss / iters);

            LogWriter.Instance.Out(string.Format("PPL = {0}", ppl), LogWriter.LogLevel.DEBUG);
        }

        private (Tensor[][] weights, Tensor[][] biases) RemoveDuplicate(Tensor[][] weights, Tensor[][] biases)
        {
            return (weights, biases);
        }

        /// <summary>
        /// Sums L2Norm over every gradient tensor and takes the square root of the sum. When
        /// _maxGrad / (root + 1e-6) is below 1, it scales all gradients by that ratio. A sum of 1
        /// gives a ratio of about 0.25, while a sum of 0.01 gives 2.5 and leaves the gradients
        /// unchanged. Every group and entry must be non-null. Scaled tensors go back into the same
        /// array slots, so the caller's arrays see them.
        /// </summary>
        private void ClipGrads(Tensor[][] weights, Tensor[][] biases)
        {
            float totalNorm = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                for (int j = 0; j < weights[i].Length; j++)
                {
                    totalNorm += weights[i][j].L2Norm();
                }
            }
            for (int i = 0; i < biases.Length; i++)
            {
                for (int j = 0; j < biases[i].Length; j++)
                {
                    totalNorm += biases[i][j].L2Norm();
                }
            }

            float rate = (float)(_maxGrad / (Math.Sqrt(totalNorm) + 1e-6));
            if (rate < 1)
            {
                for (int i = 0; i < weights.Length; i++)
                {
                    for (int j = 0; j < weights[i].Length; j++)
                    {
                        weights[i][j] *= rate;
                    }
                }
                for (int i = 0; i < biases.Length; i++)
                {
                    for (int j = 0; j < biases[i].Length; j++)
                    {
                        biases[i][j] *= rate;
                    }
                }
            }
        }
    }
}
