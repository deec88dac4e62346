/*
 * Contract for asynchronously writing a WordSource using a Signature key.
 */
using System.Threading.Tasks;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.word;
namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceWriter
    {
        Task Write(WordSource wordSource, Signature key);
    }
}
