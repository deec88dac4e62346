/*
 * Contract for saving a keyboard together with a signing key.
 */
using System.Threading.Tasks;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    public interface IInputKeyboardWriter
    {
        Task Write(InputKeyboardImpl inputKeyboard, Signature key);
    }
}
