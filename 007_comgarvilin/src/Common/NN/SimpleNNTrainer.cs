/*
 * Trains a SimpleNN as a small convolutional classifier on 28×28 single-channel MNISTLoader images
 * with ten label columns. It uses Adam and batches drawn at random with replacement. Init must run
 * first. Stop and Evaluate only set volatile flags that Learn checks each iteration, so both can
 * be called from another thread and take effect at the next iteration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.NN
{
    public class SimpleNNTrainer:ITrainer
    {
        private MNISTLoader _loader = null;
        private SimpleNN _network = null;
        private int _epochs=20;
        private int _batch = 100;
        private int _eval = 1000;
        private float _std = 0.01f;
        private float _rate = 0.001f;

        private volatile bool _end = false;
        private volatile bool _evaluate = false;


        public async Task Init(INeuralNetwork network, ILoader loader, bool initParam)
        {
            _loader = (MNISTLoader)loader;
            _network = (SimpleNN)network;
            _network.CNNInit(new int[] { 1, 28, 28 }, 30, 5, 1, 0, 100, 10, _std);

            await Task.FromResult<object>(null);
        }
        public void Learn()
        {
            var optim = new OptimizerAdam(_rate);
            // Batches per epoch, at least 1. With 60000 rows and batches of 100 this gives 600,
            // for 12000 iterations over 20 epochs; 50 rows give 0.5, which is raised to 1, for 20
            // iterations.
            float iter = Math.Max((float)_loader.Train.Shape[0] / (float)_batch,1);

            int maxIters = (int)(_epochs * iter);
            for (int i = 0; i < maxIters; i++)
            {
                if (_end)
                {
                    // The flag is cleared before returning, so the next Learn call starts
                    // normally.
                    _end = false;
                    return;
                }
                //batch data
                Tensor batchX = new Tensor(new int[] { _batch, 1, 28, 28 });
                Tensor batchLabel = new Tensor(new int[] { _batch, 10 });
                for (int d = 0; d < _batch; d++)
                {
                    // Rows are drawn independently, so a batch may repeat a row, and some rows may
                    // go unseen over an epoch's worth of iterations.
                    int index = MathUtil.Random.GetRandomInt() % _loader.Train.Shape[0];
                    _loader.Train.Sub((index, index)).CopyTo(batchX.Sub((d, d)));
                    _loader.TrainLabel.Sub((index, index)).CopyTo(batchLabel.Sub((d, d)));
                }
                //学習
                var (gradW, gradb) = _network.Gradient(batchX, batchLabel);
                optim.Update(_network,gradW, gradb);
                LogWriter.Instance.Out($"Err={_network.LastLoss}", LogWriter.LogLevel.System);

                // Evaluation runs here, after the current update, on 1000 random test rows; a
                // request made while Learn is not running waits for the next iteration.
                if (_evaluate)
                {
                    //評価
                    _evaluate = false;
                    Tensor batchX2 = new Tensor(new int[] { _eval, 1, 28, 28 });
                    Tensor batchLabel2 = new Tensor(new int[] { _eval, 10 });
                    for (int d = 0; d < _eval; d++)
                    {
                        int index = MathUtil.Random.GetRandomInt() % _loader.Test.Shape[0];
                        _loader.Test.Sub((index, index)).CopyTo(batchX2.Sub((d, d)));
                        _loader.TestLabel.Sub((index, index)).CopyTo(batchLabel2.Sub((d, d)));
                    }
                    float accuracy = _network.Accuracy(batchX2, batchLabel2);
                    LogWriter.Instance.Out($"Acc={accuracy}", LogWriter.LogLevel.System);
                }




            }

        }

        public void Stop()
        {
            _end = true;
        }

        public void Evaluate()
        {
            _evaluate = true;
        }


    }
}
