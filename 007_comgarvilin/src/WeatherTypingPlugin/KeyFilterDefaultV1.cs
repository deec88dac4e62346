using System;
using System.Collections.Generic;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.main.model.data;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// The key handling of the old InputMethod.MapInput: shift and the two thumb-shift keys only
    /// set their state, a press gives its key with the bits of the modifiers held, a keypad key is
    /// replaced by its main-keyboard key, and a release gives nothing.
    /// </summary>
    public class KeyFilterDefaultV1 : MarshalByRefObject, IKeyFilter
    {
        private const int ShiftKeyCode = 1024;
        /// <summary>
        /// The thumb-shift bits of the NICOLA key maps (InputAutomatonBuilderNICOLA.LSShift, RSShift).
        /// </summary>
        private const int LeftThumbShift = 8192;
        private const int RightThumbShift = 16384;

        private bool _shift;
        private bool _left;
        private bool _right;

        public string Name => "Default";
        public string Author => "WeatherTyping Project";
        public int Version => 1;

        private string _author;
        private string _name;
        private int _version;

        public void InputMethodInfo(string author, string name, int version)
        {
            _author = author;
            _name = name;
            _version = version;
        }

        /// <summary>
        /// Taken in the language of the filter's loading, so that the keys chosen under them keep
        /// their names when the language changes.
        /// </summary>
        private List<string> _names = new List<string>
        {
            ResourceManager.Instance.GetString("InputMethodNicolaLeft"),
            ResourceManager.Instance.GetString("InputMethodNicolaRight"),
        };

        /// <summary>
        /// The left and the right thumb-shift key.
        /// </summary>
        public IList<string> GetNames()
        {
            return _names;
        }

        /// <summary>
        /// Thumb shifts on the keys beside the space bar of a Japanese keyboard.
        /// </summary>
        public IKeyCustom CreateKeyCustom()
        {
            KeyCustom keyCustom = new KeyCustom();
            keyCustom.SetMappedKey(_names[0], WTKeyCode.IMENONCONVERT);
            keyCustom.SetMappedKey(_names[1], WTKeyCode.IMECONVERT);
            return keyCustom;
        }

        public List<int> Convert(int code, bool pressed, long time, IKeyCustom keyCustom)
        {
            List<int> ret = new List<int>();
            if (code == ShiftKeyCode)
            {
                _shift = pressed;
            }
            else if (keyCustom != null && code == (int)keyCustom.GetMappedKey(_names[0]))
            {
                _left = pressed;
            }
            else if (keyCustom != null && code == (int)keyCustom.GetMappedKey(_names[1]))
            {
                _right = pressed;
            }
            else if (pressed)
            {
                if (_shift)
                {
                    code |= ShiftKeyCode;
                }
                if (_left)
                {
                    code |= LeftThumbShift;
                }
                if (_right)
                {
                    code |= RightThumbShift;
                }
                if (KeyCodeHelper.TenkeyMap.ContainsKey(code))
                {
                    code = KeyCodeHelper.TenkeyMap[code];
                }
                ret.Add(code);
            }
            return ret;
        }
    }
}
