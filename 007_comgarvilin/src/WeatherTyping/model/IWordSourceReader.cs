namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceReader
    {
        /// <summary>
        /// onlyMeta is passed to the implementation, which decides how much of the source it reads.
        /// </summary>
        WordSource Read(bool onlyMeta);
    }
}
