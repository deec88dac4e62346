using System.Collections.Generic;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// A keyboard with its keys: rows of key tops, each with its key code and place in key units.
    /// </summary>
    public abstract class InputKeyboardImpl : InputKeyboard
    {
        public class KeyTop
        {
            /// <summary>
            /// The key's name, from its key code.
            /// </summary>
            public string Label { get; set; }
            public int KeyCode { get; set; }
            /// <summary>
            /// Space before the key, in key widths.
            /// </summary>
            public double Margin { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public bool IsHome { get; set; }
        }

        public class KeyLine
        {
            public List<KeyTop> KeyTops { get; set; } = new List<KeyTop>();
        }

        public string Memo { get; set; }
        public string Signature { get; set; }
        public List<KeyLine> KeyLines { get; set; } = new List<KeyLine>();
        public File Path { get; set; }
        public bool IsLoaded { get; set; }

        /// <summary>
        /// The bytes the signature covers.
        /// </summary>
        public abstract byte[] GetBinary();

        public string Sign(Signature key)
        {
            return key.Sign(GetBinary());
        }

        /// <summary>
        /// Verifies the signature when the author has a known key; any other author passes.
        /// </summary>
        public bool Check()
        {
            Signature key = KnownSignature.GetPublicKey(Author);
            if (key == null)
            {
                return true;
            }
            return Signature != null && key.Verify(GetBinary(), Signature);
        }

        /// <summary>
        /// The keyboard chosen when a player has none: the 106 keyboard.
        /// </summary>
        public bool IsDefault()
        {
            return Name == ResourceManager.Instance.GetString("KB106");
        }

        /// <summary>
        /// A software keyboard has no keys of its own to lay out.
        /// </summary>
        public bool IsSoftwareKeybaord()
        {
            return KeyLines.TrueForAll(x => x.KeyTops.Count == 0);
        }
    }
}
