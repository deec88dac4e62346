/*
 * Holds an RGB colour as three bytes and converts it to and from hex text, so the text ToString
 * writes can be read back into the same colour.
 */
using System;
using System.Globalization;

namespace com.garvilin.Common.Primitive
{
    /// <summary>
    /// An RGB colour. ToString gives "#RRGGBB", which the string constructor reads back.
    /// </summary>
    public class Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// The casts keep only the low eight bits in an unchecked context, so 256 becomes 0 and -1
        /// becomes 255.
        /// </summary>
        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b)
        {
        }

        public Color(Color other) : this(other.R, other.G, other.B)
        {
        }

        public Color(string text)
        {
            var hex = text.Trim().TrimStart('#');
            // #AARRGGBB keeps the colour part only.
            if (hex.Length == 8)
            {
                // For example, "#80FF0000" drops the leading "80" and reads "FF0000".
                hex = hex.Substring(2);
            }
            // Any other length is rejected here, including a three-digit short form.
            if (hex.Length != 6)
            {
                throw new FormatException(text);
            }
            // A pair that is not hex makes byte.Parse throw FormatException.
            R = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            G = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            B = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        }

        public override string ToString()
        {
            // X2 pads each byte to two upper-case digits, so (10, 0, 255) gives "#0A00FF".
            return string.Format("#{0:X2}{1:X2}{2:X2}", R, G, B);
        }
    }
}
