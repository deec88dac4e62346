/*
 * Packs the mapped key of each key filter name into bytes, high byte first, in name order.
 */
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin.main.model.data;

namespace com.garvilin.WeatherTyping.model.input
{
    public class KeyCustomWriter
    {
        public virtual byte[] Write(IKeyFilter keyFilter, IKeyCustom keyCustom)
        {

            byte[] buf = new byte[keyFilter.GetNames().Count * KeyCustom.KEYNUM_PER_KEYCODE];
            int index = 0;
            foreach (string key in keyFilter.GetNames())
            {
                buf[index] = (byte)((uint)keyCustom.GetMappedKey(key) >> 8);
                index++;
                // Only the low 16 bits are kept, so mapped key 258 becomes 0x01, 0x02.
                buf[index] = (byte)((uint)keyCustom.GetMappedKey(key) & 0xff);
                index++;
            }
            return buf;
        }
    }
}
