using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.main.model.data
{
    /// <summary>
    /// A player's choice of key for each named key of a key filter; it crosses to and from the
    /// plugin domain by value.
    /// </summary>
    [System.Serializable]
    public class KeyCustom : IKeyCustom
    {
        /// <summary>
        /// Bytes that one key code takes in the stored form (KeyCustomWriter).
        /// </summary>
        public const int KEYNUM_PER_KEYCODE = 2;

        private Dictionary<string, WTKeyCode> _keys = new Dictionary<string, WTKeyCode>();

        public void SetMappedKey(string name, WTKeyCode key)
        {
            _keys[name] = key;
        }

        /// <summary>
        /// NONE for a name that has no key.
        /// </summary>
        public WTKeyCode GetMappedKey(string name)
        {
            return _keys.TryGetValue(name, out WTKeyCode key) ? key : WTKeyCode.NONE;
        }
    }
}
