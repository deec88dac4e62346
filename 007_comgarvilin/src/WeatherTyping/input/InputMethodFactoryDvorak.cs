/*
 * Factory for InputMethodDvorak: one InputMethodDvorak is built in the static constructor, and
 * GetInputMethod returns that same object from every factory instance.
 */
using com.garvilin.WeatherTyping.input;
namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodFactoryDvorak : InputMethodFactory
    {
        private static InputMethodDvorak instance;

        static InputMethodFactoryDvorak()
        {
            instance = new InputMethodDvorak();
        }

        public InputMethodFactoryDvorak()
        {

        }

        public override InputMethod GetInputMethod()
        {
            return instance;
        }
    }
}
