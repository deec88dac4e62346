using System.IO;
using System.Threading.Tasks;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// Reads training data; a null stream is skipped. SaveParameter writes what the loader needs
    /// to read the data again (a vocabulary), LoadParameter reads it back.
    /// </summary>
    public interface ILoader
    {
        Task LoadData(IAnalyzer analyzer, Stream trainLabel, Stream train, Stream validLabel, Stream valid, Stream testLabel, Stream test, int limit);
        void LoadParameter(IAnalyzer analyzer, BinaryReader file);
        void SaveParameter(BinaryWriter file);
    }
}
