/*
 * Converts between byte arrays and hex text, two digits per byte, for example {0x0A, 0xFF} to
 * "0AFF".
 */
using System;
using System.Text;

namespace com.garvilin.Common.IO
{
    /// <summary>
    /// Bytes to upper-case hex digits and back.
    /// </summary>
    public static class BinaryHelper
    {
        public static string BinaryToHex(byte[] data)
        {
            var sb = new StringBuilder(data.Length * 2);
            foreach (var b in data)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static byte[] HexToBinary(string hex)
        {
            // An odd length throws with the input as the message. Lower-case digits also parse, so
            // "0aff" gives {0x0A, 0xFF}, while a pair that is not hex throws from Convert.ToByte.
            if (hex.Length % 2 != 0)
            {
                throw new FormatException(hex);
            }
            var ret = new byte[hex.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return ret;
        }
    }
}
