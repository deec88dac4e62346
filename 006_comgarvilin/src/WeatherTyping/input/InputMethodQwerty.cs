/*
 * Supplies the Qwerty input method through a factory. A static constructor builds one instance,
 * and that same object is returned on every call.
 */
namespace com.garvilin.WeatherTyping.input {
    public class InputMethodFactoryQwerty : InputMethodFactory {
        private static InputMethodQwerty instance;

        static InputMethodFactoryQwerty() {
            instance = new InputMethodQwerty();
        }

        public override InputMethod GetInputMethod() {
            return instance;
        }
    }

    public class InputMethodQwerty : InputMethod {
        public override string Author {
            get {
                return com.garvilin.Common.Security.KnownSignature.GarvilinSystem;
            }
        }

        public override string Name {
            get {
                return com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodQwerty");
            }
        }

        public override double Weight {
            get {
                // Same weight as Dvorak.
                return 1.0;
            }
        }

    }

}
