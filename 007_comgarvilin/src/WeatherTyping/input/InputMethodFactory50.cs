/*
 * Factory for InputMethod50: a static constructor builds one InputMethod50, and GetInputMethod
 * hands that same shared object to every factory instance.
 */
using com.garvilin.WeatherTyping.input;
namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodFactory50 : InputMethodFactory
    {
        private static InputMethod50 instance;

        static InputMethodFactory50()
        {
            instance = new InputMethod50();
        }

        public InputMethodFactory50()
        {

        }

        public override InputMethod GetInputMethod()
        {
            return instance;
        }
    }
}
