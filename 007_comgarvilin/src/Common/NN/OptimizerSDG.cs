/*
 * Plain stochastic gradient descent: each parameter tensor in network.WeightedLayers is reduced by
 * a fixed rate times its gradient, and no state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.NN
{
    public class OptimizerSDG : IOptimizer
    {
        private float _rate;

        public OptimizerSDG(float rate)
        {
            _rate = rate;
        }

        public void Update(INeuralNetwork network, IList<Tensor[]> weights, IList<Tensor[]> biases)
        {
            for (int i = 0; i < weights.Count(); i++)
            {
                // Null gradient groups and null parameter slots are skipped; gradient index i must
                // match WeightedLayers[i], and j must match W[j] or B[j].
                if (weights[i] != null)
                {
                    for (int j = 0; j < weights[i].Length; j++)
                    {
                        if (network.WeightedLayers[i].W[j] != null)
                        {
                            network.WeightedLayers[i].W[j] -= _rate * weights[i][j];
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
                            network.WeightedLayers[i].B[j] -= _rate * biases[i][j];
                        }
                    }
                }
            }
        }
    }
}
