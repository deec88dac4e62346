/*
 * Trains and tests a Seq2Seq network on data from a TextSequenceLoader. Init must run first: it
 * stores the loader and network and sizes the network's vocabulary from the loader's character
 * map. Learn walks the training rows in fixed batches for a set number of epochs; for each batch
 * it computes loss and gradients, clips the gradients by their combined norm and applies Adam.
 * Stop sets a volatile flag that Learn checks before each batch, so it can be called from another
 * thread. Evaluate counts the test sequences the network regenerates exactly.
 */
using System;
using System.Threading.Tasks;
using com.garvilin.Common.Log;
namespace com.garvilin.Common.NN
{
    public class Seq2SeqTrainer: ITrainer
    {
        private TextSequenceLoader _loader=null;
        private Seq2Seq _network = null;


        private const int batchSize = 128;
        private const int wordVec = 16;
        private const int hidden = 256;
        private const int maxEpoch = 10;
        private const int maxGrad = 5;

        private IOptimizer Optimizer = new OptimizerAdam(initRate: 0.001f);
        private volatile bool _end = false;
        







        public void Evaluate()
        {
            int ok = 0;
            var numData = _loader.TestX.Shape[0];

            for (int iter = 0; iter < numData; iter++)
            {
                Tensor x = _loader.TestX.Sub((iter, iter));
                Tensor t = _loader.TestT.Sub((iter, iter));
                // Each target row begins with the start token ID, read here from the raw data at
                // the row's offset; the rest of the row, from index 1 on, is what the network must
                // reproduce.
                var (tData, tOffset, tStrides) = t.GetRaw(); 
                var startID = (int)tData[tOffset];
                Tensor guessT = t.Sub((1, -1));

                // A sequence counts as correct only when the whole generated tensor equals the
                // expected one.
                var guess = _network.Generate(x, startID, guessT.Shape[0]);
                if (guess.Equals(guessT))
                {
                    ok++;
                }
                if( iter %100==0)
                {
                    LogWriter.Instance.Out($"{iter:D4} / {numData:D4} correct:{ok:D4}", LogWriter.LogLevel.System);
                }
            }

            // With no test rows this divides zero by zero and reports NaN.
            double par = ((double)ok / numData);
            LogWriter.Instance.Out($"Acc {ok} / {numData} = {par*100.0}%", LogWriter.LogLevel.System);
        }



        public async Task Init(INeuralNetwork network, ILoader loader, bool initParam)
        {
            // The casts throw InvalidCastException if a different loader or network type is
            // passed.
            _loader = (TextSequenceLoader)loader;
            int numWords = _loader.Char2ID.Count;

            _network = (Seq2Seq)network;
            _network.Init(numWords, wordVec, hidden, initParam);

            await Task.FromResult<object>(null);
        }

        public void Learn()
        {
            // A Stop issued while no training was running is cleared here, so it does not cancel
            // this run.
            if (_end)
            {
                _end = false;
            }
            // Integer division drops leftover rows: with 1000 training rows there are 7 batches
            // per epoch, and rows 896 to 999 are never used.
            int maxIter = _loader.TrainX.Shape[0] / batchSize;
            int epoch = 0;
            float totalLoss = 0;
            int lossCount = 0;

            for (int ep = 0; ep < maxEpoch; ep++)
            {
                
                for (int iters=0;iters<maxIter;iters++)
                {
                    if (_end)
                    {
                        return;
                    }
                    // Batch bounds are iters*batchSize and (iters+1)*batchSize-1, so for iters 2
                    // they are 256 and 383.
                    Tensor batchInput = _loader.TrainX.Sub((iters * batchSize, (iters + 1) * batchSize - 1), (-1, -1));
                    Tensor batchOutput = _loader.TrainT.Sub((iters * batchSize, (iters + 1) * batchSize - 1), (-1, -1));

                    totalLoss += _network.Loss(batchInput, batchOutput);
                    var (weightGrad, biasGrad) = _network.Gradient(batchInput, batchOutput);
                    (weightGrad, biasGrad) = RemoveDuplicate(weightGrad, biasGrad);
                    //Clip
                    ClipGrads(weightGrad, biasGrad);
                    

                    Optimizer.Update(_network, weightGrad, biasGrad);
                    lossCount++;
                    // Logging also fires at iters 0, so the first line averages a single batch.
                    // Loss left at the end of an epoch is folded into the next epoch's first line.
                    // With 50 batches, the lines at 0, 20 and 40 are followed by one that averages
                    // batches 41 to 49 plus the next epoch's first batch.
                    if (iters % 20 == 0)
                    {
                        float avgLoss = totalLoss / lossCount;
                        LogWriter.Instance.Out($"| epoch{epoch + 1:D2} | iter {iters + 1:D3} / {maxIter:D3} | loss {avgLoss}", LogWriter.LogLevel.System);
                        totalLoss = 0;
                        lossCount = 0;
                    }
                }
                epoch++;
            }
        }

        private (Tensor[][], Tensor[][]) RemoveDuplicate(Tensor[][] weight, Tensor[][] bias)
        {
            return (weight, bias);
        }
        /// <summary>
        /// Adds up L2Norm over every weight and bias gradient, takes the square root of that total,
        /// and scales all gradients in place by maxGrad divided by it when the result is below 1. A
        /// total of 100 gives 5/10 = 0.5 and halves every gradient, while a total of 16 gives 1.25
        /// and leaves them unchanged. The 1e-6 stops an all-zero gradient from dividing by zero.
        /// </summary>
        private void ClipGrads(Tensor[][] weight, Tensor[][] bias)
        {
            float total = 0;
            for (int id=0;id<weight.Length; id++)
            {
                for (int id2 = 0;id2 < weight[id].Length; id2++)
                {
                    total += weight[id][id2].L2Norm();
                }
            }
            for(int id=0;id< bias.Length; id++)
            {
                for (int id2 = 0; id2 < bias[id].Length; id2++)
                {
                    total += bias[id][id2].L2Norm();
                }
            }
            float rate = (float)(maxGrad / (Math.Sqrt(total) + 1e-6));
            if (rate < 1)
            {
                for (var id = 0; id < weight.Length; id++)
                {
                    for (var id2 = 0; id2 < weight[id].Length; id2++)
                    {
                        weight[id][id2] *= rate;
                    }
                }
                for (var id = 0; id < bias.Length; id++)
                {
                    for (var id2 = 0; id2 < bias[id].Length; id2++)
                    {
                        bias[id][id2] *= rate;
                    }
                }
            }
        }
        public void Stop()
        {
            _end = true;
        }

    }

}
