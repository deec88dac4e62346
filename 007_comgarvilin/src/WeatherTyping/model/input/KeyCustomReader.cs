/*
 * Restores custom key mappings from a byte array that holds two bytes per key name, in the key
 * filter's name order.
 */
using System;
using System.Text;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.model.input
{
    public class KeyCustomReader
    {
        public virtual void Read(IKeyFilter keyFilter, IKeyCustom keyCustom, byte[] binary)
        {
            // More bytes than names allow means the data does not match this filter, so it is
            // rejected.
            if (binary.Length > keyFilter.GetNames().Count * 2)
            {
                throw new Exception(String.Format(ResourceManager.Instance.GetString("ErrorConfig"), "KeyCustom"));
            }
            // バイナリファイルに書いていないものはデフォルトキーで補完する。
            if (binary.Length < keyFilter.GetNames().Count * 2)
            {
                return;
            }
            int index = 0;
            foreach (string key in keyFilter.GetNames())
            {
                // Big-endian: bytes 0x01, 0x02 give (1 << 8) + 2 = 258.
                keyCustom.SetMappedKey(key, (WTKeyCode)((binary[index] << 8) + binary[(index + 1)]));
                index = index + 2;
            }
        }
    }
}
