using System.Threading.Tasks;
using com.garvilin.WeatherTyping.model.word;
namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceReader
    {
        /// <summary>
        /// onlyMeta is passed to the implementation, which decides how much of the source it reads;
        /// oldWordSource, when given, is the source to fill again.
        /// </summary>
        Task<WordSource> Read(bool onlyMeta, WordSource oldWordSource);
    }
}
