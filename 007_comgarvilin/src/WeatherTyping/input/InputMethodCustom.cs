/*
 * Option objects for input methods that can be shown in a settings UI and stored as bytes. The
 * base class has no UI, takes zero bytes and prints nothing. The Qwerty variant holds an input
 * language: it starts with the JA language, builds its LanguageSelector on the first CustomUI
 * read, and updates Language through the selector's callback.
 */
namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodCustom
    {
        public const int BINARY_MAX = 255;

        public InputMethodCustom()
        {
        }

        public virtual InputMethodCustomUI CustomUI
        {
            get
            {
                return null;
            }
        }

        public virtual int GetCustomBinarySize()
        {
            return 0;
        }

        public virtual void CustomToBinary(byte[] binary)
        {
        }

        public virtual void CustomFromBinary(byte[] binary)
        {
        }

        public virtual string CustomToString()
        {
            return string.Empty;
        }
    }


    public class InputMethodCustomQwerty : InputMethodCustom
    {
        private LanguageSelector _UI;

        public InputLanguage Language { get; set; }

        public InputMethodCustomQwerty()
        {
            // List.Find yields null if no JA language is registered.
            Language = InputLanguageManager.Instance.Languages.Find(x => x.Kind == InputLanguage.Language.JA);
        }

        public override InputMethodCustomUI CustomUI
        {
            get
            {
                if (_UI == null)
                {
                    _UI = new LanguageSelector(LanguageSelectedCallback, Language.ID);
                }
                return _UI;
            }
        }

        private void LanguageSelectedCallback(int id)
        {
            Language = InputLanguageManager.Instance.Languages.Find(x => x.ID == id);
        }

        public override int GetCustomBinarySize()
        {
            return 1;
        }

        /// <summary>
        /// Writes exactly the one byte that GetCustomBinarySize reports, the language ID at index
        /// 0.
        /// </summary>
        public override void CustomToBinary(byte[] binary)
        {
            int offset = 0;
            binary[offset] = (byte)Language.ID;
            ++offset;
        }

        public override void CustomFromBinary(byte[] binary)
        {
            int offset = 0;
            if (binary.Length > offset)
            {
                // Index 0 is read only when the array is non-empty. List.Find yields null when no
                // language has that ID, and Language then becomes null.
                Language = InputLanguageManager.Instance.Languages.Find(x => x.ID == binary[offset]);
            }
            ++offset;
        }

        public override string CustomToString()
        {
            return "言語[" + Language.Name + "]";
        }
    }
}
