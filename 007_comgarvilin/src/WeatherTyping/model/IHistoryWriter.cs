/*
 * Contract for asynchronously writing a History to a File.
 */
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.WeatherTyping.model.history;
namespace com.garvilin.WeatherTyping.model
{
    public interface IHistoryWriter
    {
        Task Write(History history, File file);
    }
}
