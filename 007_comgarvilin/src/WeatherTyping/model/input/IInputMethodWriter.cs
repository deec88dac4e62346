/*
 * Contract for saving an input method with a signing key.
 */
using System.Threading.Tasks;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    public interface IInputMethodWriter
    {
        Task Write(InputMethod inputMethod, Signature key);
    }
}
