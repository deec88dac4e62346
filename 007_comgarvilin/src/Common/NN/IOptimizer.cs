using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Updates the parameters of a network from gradients laid out as network.WeightedLayers:
    /// weights[i][j] belongs to WeightedLayers[i].W[j], biases[i][j] to WeightedLayers[i].B[j].
    /// </summary>
    public interface IOptimizer
    {
        void Update(INeuralNetwork network, IList<Tensor[]> weights, IList<Tensor[]> biases);
    }
}
