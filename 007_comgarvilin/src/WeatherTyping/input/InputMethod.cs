/*
 * Base for input methods. Subclasses supply identity, language support and the builders for
 * options, strings and automata, while this class signs its own string form and turns raw key
 * events into key codes. MapInput keeps shift state between calls, so an instance must see press
 * and release events in order.
 */
using System.Collections.Generic;
using System.Text;
using com.garvilin.Common.IO;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.input
{
    public abstract class InputMethod
    {
        public enum InputMethodLanguage
        {
            IM_JA,
            IM_EN
        };

        /// <summary>
        /// Used both as the shift key's own code and as a bit merged into other key codes while
        /// shift is held.
        /// </summary>
        private const int ShiftKeyCode = 1024;

        private bool _shift;

        public abstract string Author
        {
            get;
        }

        public abstract string Name
        {
            get;
        }

        public abstract double Weight
        {
            get;
        }

        public abstract string Signature
        {
            get;
        }

        public abstract bool IsLanguageSupported(InputMethodLanguage language);

        public abstract InputCustom CreateInputCustom();

        public abstract InputStringBuilder CreateInputStringBuilder();

        public abstract InputAutomatonBuilder CreateInputAutomatonBuilder();

        protected InputMethod()
        {
        }

        public static string GetString(string author, string name)
        {
            return author + ":" + name;
        }

        /// <summary>
        /// Sign and Check work on the UTF-8 bytes of ToString(), so a signature verifies only while
        /// ToString returns the same text.
        /// </summary>
        public string Sign(com.garvilin.Common.Security.Signature key)
        {
            return key.Sign(Encoding.UTF8.GetBytes(ToString()));
        }

        public bool Check(com.garvilin.Common.Security.Signature key, string signature)
        {
            return key.Verify(Encoding.UTF8.GetBytes(ToString()), signature);
        }

        public virtual InputMethodCustom CreateInputMethodCustom()
        {
            return new InputMethodCustom();
        }

        /// <summary>
        /// A shift press or release only updates _shift and returns an empty list, and any other
        /// release also returns empty. A press returns one code: with shift held, 65 becomes 65 |
        /// 1024 = 1089, and TenkeyMap is looked up on that shifted value.
        /// </summary>
        public virtual List<int> MapInput(InputMethodCustom inputMethodCustom, int keycode, bool press)
        {
            List<int> ret = new List<int>();

            if (press && keycode == ShiftKeyCode)
            {
                _shift = true;
            }
            else if (!press && keycode == ShiftKeyCode)
            {
                _shift = false;
            }
            else if (press)
            {
                if (_shift)
                {
                    keycode |= ShiftKeyCode;
                }

                if (KeyCode.TenkeyMap.ContainsKey(keycode))
                {
                    keycode = KeyCode.TenkeyMap[keycode];
                }

                ret.Add(keycode);
            }
            return ret;
        }
    }
}
