/*
 * Trains a SimpleNN on image data from an MNISTLoader with Adam, and logs the loss after every
 * minibatch step. Init casts the given network and loader to these concrete types and configures
 * the network, so it must run before Learn, which reads both. Learn loops on its calling thread.
 * Stop and Evaluate only set volatile flags that the loop checks, so they can be called from
 * another thread to end training or to request one accuracy check on test data.
 */
using System.Threading.Tasks;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.NN
{
    public class SimpleNNTrainer : ITrainer
    {
        #region メンバ変数

        /// <summary>
        /// 教師データ用のローダー
        /// </summary>
        private MNISTLoader _loader;

        /// <summary>
        /// 学習対象のネットワーク
        /// </summary>
        private SimpleNN _network;

        /// <summary>
        /// 学習を終了させるためのフラグ
        /// </summary>
        private volatile bool _end;

        /// <summary>
        /// 評価を行うためのフラグ
        /// </summary>
        private volatile bool _evaluate;
        #endregion

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="network">学習対象のネットワーク</param>
        /// <param name="loader">学習データ</param>
        /// <param name="initParam">重み等を初期化するかどうかのフラグ</param>
        public async Task Init(INeuralNetwork network, ILoader loader, bool initParam)
        {
            _loader = (MNISTLoader)loader;
            _network = (SimpleNN)network;
            // The input shape {1, 28, 28} matches the shape of each sample that Learn copies into
            // its minibatch tensors.
            _network.CNNInit(new int[] { 1, 28, 28 }, 30, 5, 1, 0, 100, 10, _std);
            await Task.FromResult<object>(null);
        }

        /// <summary>
        /// 学習処理
        /// </summary>
        public void Learn()
        {
            // 誤差逆伝搬法によって計算された勾配を使ってネットワークを更新するオプティマイザの生成
            OptimizerAdam adam = new OptimizerAdam(_rate, 0.9f, 0.999f);

            // 訓練データの枚数(バッチ数)
            float tnum = System.Math.Max((float)_loader.Train.Shape[0] / _batch, 1.0f);

            // 学習の回数
            int tcnt = (int)(_epochs * tnum);
            // tnum is the number of batches per epoch, at least 1. With 5000 training rows and a
            // batch of 100, tnum is 50, so 20 epochs give 1000 iterations; with 40 rows, tnum
            // becomes 1 and gives 20 iterations.
            for (int i = 0; i < tcnt; ++i)
            {
                // The flag is cleared before returning so that a later call to Learn is not
                // stopped at once.
                if (_end)
                {
                    // 学習の終了
                    _end = false;
                    return;
                }

                // ミニバッチの作成
                Tensor train = new Tensor(new int[] { _batch, 1, 28, 28 });
                Tensor label = new Tensor(new int[] { _batch, 10 });

                // 学習データからランダムに要素をコピーしてミニバッチを作る
                for (int j = 0; j < _batch; ++j)
                {
                    // Each row is drawn at random on its own, so a minibatch can repeat a row and
                    // an epoch need not visit every row.
                    int sel = MathUtil.Random.GetRandomInt() % _loader.Train.Shape[0];
                    _loader.Train.Sub((sel, sel)).CopyTo(train.Sub((j, j)));
                    _loader.TrainLabel.Sub((sel, sel)).CopyTo(label.Sub((j, j)));
                }

                // ネットワークの各パラメータの勾配を計算
                (Tensor[][], Tensor[][]) grad = _network.Gradient(train, label);

                // オプティマイザによってネットワークを更新
                adam.Update(_network, grad.Item1, grad.Item2);

                LogWriter.Instance.Out($"Err={_network.LastLoss}", LogWriter.LogLevel.Info);

                // Evaluation runs once per request, after the current update, on _eval randomly
                // drawn test rows. The flag is cleared first, so a request made during evaluation
                // triggers another one on the next iteration.
                if (_evaluate)
                {
                    _evaluate = false;
                    Tensor eval_img = new Tensor(new int[] { _eval, 1, 28, 28 });
                    Tensor eval_lbl = new Tensor(new int[] { _eval, 10 });

                    // 評価データからデータの取得
                    for (int j = 0; j < _eval; ++j)
                    {
                        int sel = MathUtil.Random.GetRandomInt() % _loader.Test.Shape[0];
                        _loader.Test.Sub((sel, sel)).CopyTo(eval_img.Sub((j, j)));
                        _loader.TestLabel.Sub((sel, sel)).CopyTo(eval_lbl.Sub((j, j)));
                    }

                    // 正答率の計算
                    float acc = _network.Accuracy(eval_img, eval_lbl);
                    LogWriter.Instance.Out($"Acc={acc}", LogWriter.LogLevel.Info);
                }
            }
        }

        /// <summary>
        /// 学習を終了させる
        /// </summary>
        public void Stop()
        {
            _end = true;
        }

        /// <summary>
        /// 評価用のメソッド
        /// </summary>
        public void Evaluate()
        {
            _evaluate = true;
        }

        #region メンバ変数

        /// <summary>
        /// エポック数
        /// </summary>
        private int _epochs = 20;

        /// <summary>
        /// バッチサイズ
        /// </summary>
        private int _batch = 100;

        /// <summary>
        /// 検証のときのバッチ数
        /// </summary>
        private int _eval = 1000;

        /// <summary>
        /// 標準偏差
        /// </summary>
        private float _std = 0.01f;

        /// <summary>
        /// 学習率
        /// </summary>
        private float _rate = 0.001f;
        #endregion
    }
}
