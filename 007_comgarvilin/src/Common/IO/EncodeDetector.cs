using System.Text;

namespace com.garvilin.Common.IO
{
    /// <summary>
    /// Guesses the encoding of a text from its first bytes: a byte order mark, else UTF-8 when the
    /// bytes are valid UTF-8, else Shift_JIS when they are valid Shift_JIS, else null.
    /// </summary>
    public static class EncodeDetector
    {
        public static Encoding Detect(byte[] data, int length)
        {
            if (length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) return new UTF8Encoding(true);
            if (length >= 2 && data[0] == 0xFF && data[1] == 0xFE) return Encoding.Unicode;
            if (length >= 2 && data[0] == 0xFE && data[1] == 0xFF) return Encoding.BigEndianUnicode;
            if (IsUTF8(data, length)) return new UTF8Encoding(false);
            if (IsShiftJIS(data, length)) return Encoding.GetEncoding("shift_jis");
            return null;
        }

        // A sequence cut by the end of the sample counts as valid.
        private static bool IsUTF8(byte[] data, int length)
        {
            int i = 0;
            while (i < length)
            {
                byte b = data[i];
                int follow;
                if (b < 0x80) follow = 0;
                else if ((b & 0xE0) == 0xC0 && b >= 0xC2) follow = 1;
                else if ((b & 0xF0) == 0xE0) follow = 2;
                else if ((b & 0xF8) == 0xF0 && b <= 0xF4) follow = 3;
                else return false;
                for (int j = 1; j <= follow; j++)
                {
                    if (i + j >= length) return true;
                    if ((data[i + j] & 0xC0) != 0x80) return false;
                }
                i += follow + 1;
            }
            return true;
        }

        private static bool IsShiftJIS(byte[] data, int length)
        {
            int i = 0;
            while (i < length)
            {
                byte b = data[i];
                if (b < 0x80 || (b >= 0xA1 && b <= 0xDF))
                {
                    i++;
                    continue;
                }
                if ((b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC))
                {
                    if (i + 1 >= length) return true;
                    byte t = data[i + 1];
                    if (t < 0x40 || t > 0xFC || t == 0x7F) return false;
                    i += 2;
                    continue;
                }
                return false;
            }
            return true;
        }
    }
}
