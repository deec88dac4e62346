/*
 * Factories that return input methods. The JIS kana factory builds one InputMethodJISKana in its
 * static constructor and hands that same instance, with its shift state, to every caller.
 */
namespace com.garvilin.WeatherTyping.input
{
    public abstract class InputMethodFactory
    {
        public abstract InputMethod GetInputMethod();
    }

    public class InputMethodFactoryJISKana : InputMethodFactory
    {
        private static InputMethodJISKana instance;

        static InputMethodFactoryJISKana()
        {
            instance = new InputMethodJISKana();
        }

        public override InputMethod GetInputMethod()
        {
            return instance;
        }
    }
}
