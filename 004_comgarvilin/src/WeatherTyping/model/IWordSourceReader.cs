/*
 * Contract for loading a WordSource, with an onlyMeta flag for a metadata-only result.
 */
namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceReader
    {
        WordSource Read(bool onlyMeta);
    }
}
