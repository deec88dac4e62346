/*
 * Supplies the JIS kana input method through its factory. The factory creates the method once in
 * its static constructor and returns that shared instance every time.
 */
namespace com.garvilin.WeatherTyping.input {
    public class InputMethodFactoryJISKana : InputMethodFactory {
        private static InputMethodJISKana instance;

        static InputMethodFactoryJISKana() {
            instance = new InputMethodJISKana();
        }

        public override InputMethod GetInputMethod() {
            return instance;
        }
    }

    public class InputMethodJISKana : InputMethod {
        public override string Author {
            get {
                return com.garvilin.Common.Security.KnownSignature.GarvilinSystem;
            }
        }

        public override string Name {
            get {
                return com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodJISKana");
            }
        }

        public override double Weight {
            get {
                // Same weight as the fifty-sound method, and higher than the 1.0 used by Qwerty
                // and Dvorak.
                return 1.5;
            }
        }

    }
}
