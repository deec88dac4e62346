/*
 * Contract for saving a WordSource together with a Signature key used while writing.
 */
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model
{
    public interface IWordSourceWriter
    {
        void Write(WordSource wordSource, Signature key);
    }
}
