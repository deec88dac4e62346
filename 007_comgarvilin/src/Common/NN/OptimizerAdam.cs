/*
 * Applies the Adam update rule to a network's weighted layers, taking per-layer arrays of
 * gradients for weights and biases. On its first call, Update allocates first-moment (M) and
 * second-moment (V) tensors shaped like the gradients. It keeps them and the step counter across
 * calls, so one instance serves one network whose gradient layout stays fixed. Each step folds the
 * gradients into the moving averages and computes a bias-corrected step size. It then subtracts
 * Calc's per-element step from the matching W or B tensor in network.WeightedLayers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.NN
{
    public class OptimizerAdam : IOptimizer
    {
        private float _rate;
        private float _beta1;
        private float _beta2;

        /// <summary>
        /// Moment lists are indexed like network.WeightedLayers; a null entry marks a layer that
        /// supplied no gradients, which keeps later indices aligned.
        /// </summary>
        IList<Tensor[]> _weightMs = new List<Tensor[]>();
        IList<Tensor[]> _biasMs = new List<Tensor[]>();
        IList<Tensor[]> _weightVs = new List<Tensor[]>();
        IList<Tensor[]> _biasVs = new List<Tensor[]>();

        /// <summary>
        /// Step count t for the bias correction; it is incremented before use, so the first step
        /// uses t = 1.
        /// </summary>
        private int _iter;

        public OptimizerAdam(float initRate, float beta1 = 0.9f, float beta2 = 0.999f)
        {
            _rate = initRate;
            _beta1 = beta1;
            _beta2 = beta2;
        }

        public void Update(INeuralNetwork network, IList<Tensor[]> weights, IList<Tensor[]> biases)
        {
            // Runs only while the moment lists are empty, that is, on the first call; later calls
            // reuse these tensors and assume the same number of layers and the same shapes.
            if (_weightMs.Count() == 0 || _weightVs.Count() == 0)
            {
                for (int i = 0; i < weights.Count(); i++)
                {
                    if (weights[i] != null)
                    {
                        var weightM = new Tensor[weights[i].Count()];
                        var weightV = new Tensor[weights[i].Count()];
                        for (int j = 0; j < weights[i].Length; j++)
                        {
                            weightM[j] = new Tensor(weights[i][j].Shape);
                            weightV[j] = new Tensor(weights[i][j].Shape);
                        }
                        _weightMs.Add(weightM);
                        _weightVs.Add(weightV);
                    }
                    else
                    {
                        _weightMs.Add(null);
                        _weightVs.Add(null);
                    }
                }
            }

            if (_biasMs.Count() == 0 || _biasVs.Count() == 0)
            {
                for (int i = 0; i < biases.Count(); i++)
                {
                    if (biases[i] != null)
                    {
                        var biasM = new Tensor[biases[i].Count()];
                        var biasV = new Tensor[biases[i].Count()];
                        for (int j = 0; j < biases[i].Length; j++)
                        {
                            biasM[j] = new Tensor(biases[i][j].Shape);
                            biasV[j] = new Tensor(biases[i][j].Shape);
                        }
                        _biasMs.Add(biasM);
                        _biasVs.Add(biasV);
                    }
                    else
                    {
                        _biasMs.Add(null);
                        _biasVs.Add(null);
                    }
                }
            }

            _iter++;

            // Folds both bias corrections into one step size: rate * sqrt(1 - beta2^t) / (1 -
            // beta1^t). With the defaults at t = 1 this is rate * 0.0316 / 0.1 ≈ 0.316 * rate, and
            // it approaches rate as t grows.
            float learningRateT = (float)(_rate * Math.Sqrt(1 - Math.Pow(_beta2, _iter)) / (1 - Math.Pow(_beta1, _iter)));

            for (int i = 0; i < weights.Count(); i++)
            {
                if (weights[i] != null)
                {
                    for (int j = 0; j < weights[i].Length; j++)
                    {
                        if (network.WeightedLayers[i].W[j] != null)
                        {
                            // m += (1 - beta1) * (g - m) equals m = beta1 * m + (1 - beta1) * g;
                            // the V line does the same with g squared element by element.
                            _weightMs[i][j] += ((1f - _beta1) * (weights[i][j] - _weightMs[i][j]));
                            _weightVs[i][j] += ((1f - _beta2) * (Square(weights[i][j]) - _weightVs[i][j]));

                            network.WeightedLayers[i].W[j] -= Calc(learningRateT, _weightMs[i][j], _weightVs[i][j]);
                        }
                    }
                }
            }

            for (int i = 0; i < biases.Count(); i++)
            {
                if (biases[i] != null)
                {
                    for (int j = 0; j < biases[i].Length; j++)
                    {
                        if (network.WeightedLayers[i].B[j] != null)
                        {
                            _biasMs[i][j] += ((1f - _beta1) * (biases[i][j] - _biasMs[i][j]));
                            _biasVs[i][j] += ((1f - _beta2) * (Square(biases[i][j]) - _biasVs[i][j]));

                            network.WeightedLayers[i].B[j] -= Calc(learningRateT, _biasMs[i][j], _biasVs[i][j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new tensor of squares element by element; it walks the raw buffers from index 0
        /// and ignores the offset and stride from GetRaw, so x is read as one contiguous block.
        /// </summary>
        public Tensor Square(Tensor x)
        {
            Tensor tensor = new Tensor(x.Shape);
            var (tr, _, _) = tensor.GetRaw();
            var (xr, _, _) = x.GetRaw();
            for (int i = 0; i < xr.Length; i++)
            {
                tr[i] = xr[i] * xr[i];
            }

            return tensor;
        }

        public Tensor Calc(float r, Tensor m, Tensor v)
        {
            Tensor tensor = new Tensor(v.Shape);
            var (tr, _, _) = tensor.GetRaw();
            var (mr, _, _) = m.GetRaw();
            var (vr, _, _) = v.GetRaw();
            for (int i = 0; i < vr.Length; i++)
            {
                // The 1e-7 term keeps the division finite where the second moment is still 0, such
                // as for a gradient element that has always been 0.
                tr[i] = (float)(r * mr[i] / (Math.Sqrt(vr[i]) + 1e-7));
            }

            return tensor;
        }
    }
}
