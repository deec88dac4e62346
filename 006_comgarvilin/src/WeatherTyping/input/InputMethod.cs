/*
 * Defines input methods as objects with an author, a localized name and a Weight, plus factories
 * that hand them out. Each concrete factory creates one method instance in its static constructor
 * and returns that same object on every call. InputMethod.GetString joins an author and a name
 * into the key that InputMethodManager.findFactory matches against.
 */
namespace com.garvilin.WeatherTyping.input {
    public abstract class InputMethod {
        /// <summary>
        /// This input method's author.
        /// </summary>
        public abstract string Author {
            get;
        }

        /// <summary>
        /// This input method's name.
        /// </summary>
        public abstract string Name {
            get;
        }

        /// <summary>
        /// Each subclass returns a fixed constant: 1.0 for Dvorak and Qwerty, 1.5 for fifty-sound
        /// and JIS kana, and 1.7 for NICOLA.
        /// </summary>
        public abstract double Weight {
            get;
        }

        protected InputMethod() {

        }

        /// <summary>
        /// Author + Name で表す文字列を算出する
        /// </summary>
        /// <param name="author"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetString(string author, string name) {
            // Joins the two parts with a colon, so author "A" and name "B" give "A:B". A name
            // containing a colon makes the split ambiguous.
            return author + ":" + name;
        }
    }

    /// <summary>
    /// 50音順入力方式
    /// </summary>
    public class InputMethod50 : InputMethod {
        public override string Author {
            get {
                return com.garvilin.Common.Security.KnownSignature.GarvilinSystem;
            }
        }

        public override string Name {
            get {
                // The name is read from resources on every access and is not cached.
                return com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethod50");
            }
        }

        public override double Weight {
            get {
                return 1.5;
            }
        }

    }

    public class InputMethodDvorak : InputMethod {
        public override string Author {
            get {
                return com.garvilin.Common.Security.KnownSignature.GarvilinSystem;
            }
        }

        public override string Name {
            get {
                return com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodDvorak");
            }
        }

        public override double Weight {
            get {
                return 1.0;
            }
        }

    }

    /// <summary>
    /// 入力方式を生成します。
    /// </summary>
    public abstract class InputMethodFactory {
        /// <summary>
        /// 入力方式を生成し、返します
        /// </summary>
        /// <returns></returns>
        public abstract InputMethod GetInputMethod();
    }

    public class InputMethodFactory50 : InputMethodFactory {
        /// <summary>
        /// Shared by every InputMethodFactory50 object, so all callers receive the same
        /// InputMethod50 instance.
        /// </summary>
        private static InputMethod50 instance;

        static InputMethodFactory50() {
            instance = new InputMethod50();
        }

        public override InputMethod GetInputMethod() {
            return instance;
        }
    }

    public class InputMethodFactoryDvorak : InputMethodFactory {
        private static InputMethodDvorak instance;

        static InputMethodFactoryDvorak() {
            // Created once, when the type is first used, and handed out unchanged afterwards.
            instance = new InputMethodDvorak();
        }

        public override InputMethod GetInputMethod() {
            return instance;
        }
    }
}
