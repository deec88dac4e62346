/*
 * A feed-forward classifier built from a chain of layers that ends in a softmax-with-loss layer.
 * SimpleInit or CNNInit must run first. They build _layers, which Predict runs forward in order,
 * and WeightedLayers, the trainable subset that optimizers update by index. Gradient runs a loss
 * pass, backpropagates through the chain in reverse and returns each weighted layer's DW and DB.
 * Save and Load stream each weighted layer's tensors in one fixed order.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    public class SimpleNN : INeuralNetwork
    {
        private ILayer[] _layers;

        private ILastLayer _lastLayer;

        public IWeightedLayer[] WeightedLayers { get; set; }
        public float LastLoss { get; private set; }

        public SimpleNN()
        {
        }

        /// <summary>
        /// Builds Affine layers between consecutive node counts, with a ReLu after each one except
        /// the last. For example, nodes {784, 50, 10} gives weights [784, 50] and [50, 10] and the
        /// layers Affine, ReLu, Affine, which fill the (3 - 1) * 2 - 1 = 3 slots allocated.
        /// </summary>
        public void SimpleInit(int[] nodes, int batch, float std)
        {
            Tensor[] weight = new Tensor[nodes.Length - 1];
            Tensor[] bias = new Tensor[nodes.Length - 1];
            for (int i = 0; i < nodes.Length - 1; i++)
            {
                weight[i] = new Tensor(new int[] { nodes[i], nodes[i + 1] });
                weight[i].FillRandom(std);
                bias[i] = new Tensor(new int[] { nodes[i + 1] });
            }

            _layers = new ILayer[(nodes.Length - 1) * 2 - 1];
            WeightedLayers = new IWeightedLayer[nodes.Length - 1];

            for (int i = 0; i < nodes.Length - 1; i++)
            {
                WeightedLayers[i] = new Affine(weight[i], bias[i]);
                _layers[i * 2] = WeightedLayers[i];
                if (i < nodes.Length - 2)
                {
                    _layers[i * 2 + 1] = new ReLu();
                }
            }

            _lastLayer = new SoftmaxWithLoss();
        }

        public void CNNInit(int[] inputSize, int filterNumber, int filterSize, int stride, int padding, int hiddenSize, int outputSize, float std)
        {
            // Uses inputSize[1] for both spatial sides, so the input is taken as square; a side of
            // 28 with filter 5, padding 0 and stride 1 gives (28 - 5 + 0) / 1 + 1 = 24.
            int convOutputSize = (inputSize[1] - filterSize + 2 * padding) / stride + 1;
            // Flattened size after integer division halves each side: 24 becomes 12, so 30 filters
            // give 30 * 12 * 12 = 4320 inputs to the first Affine; this must equal the size the
            // Pooling layer actually outputs.
            int poolOutputSize = filterNumber * (convOutputSize / 2) * (convOutputSize / 2);

            Tensor[] weight = new Tensor[3];
            Tensor[] bias = new Tensor[3];
            weight[0] = new Tensor(new int[] { filterNumber, inputSize[0], filterSize, filterSize });
            weight[0].FillRandom(std);
            bias[0] = new Tensor(new int[] { filterNumber });
            weight[1] = new Tensor(new int[] { poolOutputSize, hiddenSize });
            weight[1].FillRandom(std);
            bias[1] = new Tensor(new int[] { hiddenSize });
            weight[2] = new Tensor(new int[] { hiddenSize, outputSize });
            weight[2].FillRandom(std);
            bias[2] = new Tensor(new int[] { outputSize });

            _layers = new ILayer[6];
            WeightedLayers = new IWeightedLayer[3];

            WeightedLayers[0] = new Convolution(weight[0], bias[0], stride, padding);
            _layers[0] = WeightedLayers[0];
            _layers[1] = new ReLu();
            _layers[2] = new Pooling(2, 2, 2, 0);

            WeightedLayers[1] = new Affine(weight[1], bias[1]);
            _layers[3] = WeightedLayers[1];
            _layers[4] = new ReLu();

            WeightedLayers[2] = new Affine(weight[2], bias[2]);
            _layers[5] = WeightedLayers[2];

            _lastLayer = new SoftmaxWithLoss();
        }

        public Tensor Predict(Tensor input)
        {
            foreach (var l in _layers)
            {
                input = l.Forward(input);
            }

            return input;
        }

        public (Tensor[][] weight, Tensor[][] bias) Gradient(Tensor input, Tensor teacher)
        {
            Tensor[][] wr = new Tensor[WeightedLayers.Length][];
            Tensor[][] br = new Tensor[WeightedLayers.Length][];

            // Loss runs the forward pass first so that each layer holds what its Backward needs;
            // the backward walk below must come after it.
            LastLoss = Loss(input, teacher);

            Tensor dSub = _lastLayer.Backward();

            foreach (var l in _layers.Reverse())
            {
                dSub = l.Backward(dSub);
            }

            // The outer index follows WeightedLayers, which is the layout OptimizerSDG and
            // OptimizerAdam expect when they match gradients to W and B.
            for (int i = 0; i < WeightedLayers.Length; i++)
            {
                wr[i] = new Tensor[WeightedLayers[i].DW.Count()];
                for (int j = 0; j < WeightedLayers[i].DW.Count(); j++)
                {
                    wr[i][j] = WeightedLayers[i].DW[j];
                }
            }

            for (int i = 0; i < WeightedLayers.Length; i++)
            {
                br[i] = new Tensor[WeightedLayers[i].DB.Count()];
                for (int j = 0; j < WeightedLayers[i].DB.Count(); j++)
                {
                    br[i][j] = WeightedLayers[i].DB[j];
                }
            }

            return (wr, br);
        }

        public float Loss(Tensor input, Tensor teacher)
        {
            var x = Predict(input);
            return _lastLayer.Forward(x, teacher);
        }

        /// <summary>
        /// Central-difference estimate for a 2-D tensor: each element is nudged by +h and -h, f is
        /// evaluated at both points, and (f(x+h) - f(x-h)) / (2h) is stored. Results of 0.5003 and
        /// 0.5001 give 0.0002 / 0.0002 = 1. Each element is restored before moving on, so x ends
        /// unchanged.
        /// </summary>
        private Tensor NumericalGradient(System.Func<Tensor, float> f, Tensor x)
        {
            float h = 1e-4f;
            Tensor gradient = new Tensor(new int[] { x.Shape[0], x.Shape[1] });
            var (xr, xOffset, xStride) = x.GetRaw();
            var (gr, gOffset, gStride) = gradient.GetRaw();

            for (int i = 0; i < x.Shape[0]; i++)
            {
                for (int j = 0; j < x.Shape[1]; j++)
                {
                    var temp = xr[xOffset];
                    xr[xOffset] = temp + h;
                    var fxh1 = f(x);
                    xr[xOffset] = temp - h;
                    var fxh2 = f(x);
                    gr[gOffset] = (fxh1 - fxh2) * (1f / (2 * h));
                    xr[xOffset] = temp;
                    xOffset += xStride[1];
                    gOffset += gStride[1];
                }
                xOffset += xStride[0];
                gOffset += gStride[0];
            }

            return gradient;
        }

        public float Accuracy(Tensor input, Tensor teacher)
        {
            var x = Predict(input);
            int ok = 0;
            for (int i = 0; i < x.Shape[0]; i++)
            {
                // Compares the first value that Max returns for prediction row i with the one for
                // teacher row i; the result is the fraction of rows that agree, so 3 of 4 gives
                // 0.75.
                var (px, _) = x.Sub((i, i)).Max();
                var (py, _) = teacher.Sub((i, i)).Max();
                if (px == py) ok++;
            }

            return (float)ok / x.Shape[0];
        }

        /// <summary>
        /// Writes B, W, DB and DW for each weighted layer in turn; Load reads them back in exactly
        /// this order.
        /// </summary>
        public void Save(BinaryWriter fileStream)
        {
            foreach (var l in WeightedLayers)
            {
                foreach (var t in l.B)
                {
                    t.Write(fileStream);
                }

                foreach (var t in l.W)
                {
                    t.Write(fileStream);
                }

                foreach (var t in l.DB)
                {
                    t.Write(fileStream);
                }

                foreach (var t in l.DW)
                {
                    t.Write(fileStream);
                }
            }
        }

        /// <summary>
        /// Reads into tensors that already exist, so the network must first be built by the same
        /// Init call with the same sizes it had when it was saved.
        /// </summary>
        public void Load(BinaryReader fileStream)
        {
            foreach (var l in WeightedLayers)
            {
                foreach (var t in l.B)
                {
                    t.Load(fileStream);
                }

                foreach (var t in l.W)
                {
                    t.Load(fileStream);
                }

                foreach (var t in l.DB)
                {
                    t.Load(fileStream);
                }

                foreach (var t in l.DW)
                {
                    t.Load(fileStream);
                }
            }
        }
    }
}
