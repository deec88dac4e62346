using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// The kana table of an input method's key maps: each character by the keys that type it, and
    /// each voiced or semi-voiced kana also by the key of its kana followed by the key of its mark.
    /// </summary>
    public class InputAutomatonBuilderKeyMap : InputAutomatonBuilderKana
    {
        public override void init(IInputFilter inputMethodCustom)
        {
            base.init(inputMethodCustom);
            List<KeyMap> maps = inputMethodCustom.KeyMaps.SelectMany(x => x).ToList();
            List<int> keys = new List<int>();
            foreach (KeyMap map in maps)
            {
                string c = ((char)map.VirtualKey).ToString();
                VectorPushBack(keys, map.PhysicalKey);
                InsertMap(JapaneseHelper.Zenkaku2Hankaku(JapaneseHelper.Hira2Kana(c)), keys, c, InputCustom.USE_NO_CUSTOM);
            }
            for (char c = '\u3041'; c <= '\u30fa'; c++)
            {
                // が decomposes into か and the combining voiced mark, which a layout types with ゛.
                string d = c.ToString().Normalize(NormalizationForm.FormD);
                if (d.Length != 2 || (d[1] != '\u3099' && d[1] != '\u309a'))
                {
                    continue;
                }
                char mark = d[1] == '\u3099' ? '゛' : '゜';
                foreach (KeyMap kana in maps.Where(x => x.VirtualKey == d[0]))
                {
                    foreach (KeyMap sound in maps.Where(x => x.VirtualKey == mark))
                    {
                        VectorPushBack(keys, kana.PhysicalKey);
                        VectorPushBack(keys, sound.PhysicalKey);
                        InsertMap(JapaneseHelper.Hira2Kana(c.ToString()), keys, c.ToString(), InputCustom.USE_NO_CUSTOM);
                    }
                }
            }
        }
    }
}
