using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Trains a network on the data of a loader. Init builds the network, with new parameters when
    /// initParam is set; Stop ends a running Learn; Evaluate measures the network.
    /// </summary>
    public interface ITrainer
    {
        Task Init(INeuralNetwork network, ILoader loader, bool initParam);
        void Learn();
        void Stop();
        void Evaluate();
    }
}
