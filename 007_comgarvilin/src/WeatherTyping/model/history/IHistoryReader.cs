/*
 * Contract for asynchronously reading from a File into a given History.
 */
using System.Threading.Tasks;
using com.garvilin.Common.IO;
namespace com.garvilin.WeatherTyping.model.history
{
    public interface IHistoryReader
    {
        Task Read(History history, File file);
    }
}
