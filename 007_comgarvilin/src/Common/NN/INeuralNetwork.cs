using System.IO;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// A network; an optimizer updates WeightedLayers[i] with the i-th gradients. Load reads what
    /// Save wrote into a network built with the same layers.
    /// </summary>
    public interface INeuralNetwork
    {
        IWeightedLayer[] WeightedLayers { get; set; }
        void Save(BinaryWriter stream);
        void Load(BinaryReader stream);
    }
}
