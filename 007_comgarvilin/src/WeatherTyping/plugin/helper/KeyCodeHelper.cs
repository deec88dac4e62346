using System.Collections.Generic;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.plugin.helper
{
    /// <summary>
    /// Key codes as the game passes them: a key (below 0x400) plus one bit for each modifier held.
    /// </summary>
    public static class KeyCodeHelper
    {
        /// <summary>
        /// Numeric keypad codes and the main-keyboard codes that type the same characters.
        /// </summary>
        public static Dictionary<int, int> TenkeyMap => KeyCode.TenkeyMap;

        /// <summary>
        /// The modifier bits of code, lowest first, then its key; 0x400 + 200 gives 1024, 200.
        /// </summary>
        public static List<int> SplitKeys(int code)
        {
            List<int> keys = new List<int>();
            for (int bit = 0x400; bit > 0 && bit <= code; bit <<= 1)
            {
                if ((code & bit) != 0)
                {
                    keys.Add(bit);
                }
            }
            keys.Add(code & 0x3ff);
            return keys;
        }
    }
}
