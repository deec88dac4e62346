/*
 * Factory for InputMethodQwerty: the static constructor builds a single InputMethodQwerty, and
 * every factory instance returns that shared object from GetInputMethod.
 */
using com.garvilin.WeatherTyping.input;
namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodFactoryQwerty : InputMethodFactory
    {
        private static InputMethodQwerty instance;

        static InputMethodFactoryQwerty()
        {
            instance = new InputMethodQwerty();
        }

        public InputMethodFactoryQwerty()
        {

        }

        public override InputMethod GetInputMethod()
        {
            return instance;
        }
    }
}
