/*
 * Supplies the NICOLA input method through a factory. The factory builds one shared instance in
 * its static constructor and returns it on every call.
 */
namespace com.garvilin.WeatherTyping.input {
    public class InputMethodFactoryNICOLA : InputMethodFactory {
        private static InputMethodNICOLA instance;

        static InputMethodFactoryNICOLA() {
            instance = new InputMethodNICOLA();
        }

        public override InputMethod GetInputMethod() {
            return instance;
        }
    }
    public class InputMethodNICOLA : InputMethod {
        public override string Author {
            get {
                return com.garvilin.Common.Security.KnownSignature.GarvilinSystem;
            }
        }

        public override string Name {
            get {
                return com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodNICOLA");
            }
        }

        public override double Weight {
            get {
                // The largest weight among the input methods shown, above the 1.5 used by the kana
                // methods.
                return 1.7;
            }
        }

    }
}
