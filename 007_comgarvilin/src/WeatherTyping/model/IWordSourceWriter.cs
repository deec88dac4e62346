using com.garvilin.Common.Security;
namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceWriter
    {
        /// <summary>
        /// Writes the word source together with the given signature key.
        /// </summary>
        void Write(WordSource wordSource, Signature key);
    }
}
