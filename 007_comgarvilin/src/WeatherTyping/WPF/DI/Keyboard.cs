/*
 * Collects key data in two lists that take turns as write and read buffers. AddKeys appends to the
 * current write list. GetKeys hands that list to the caller and switches later additions to the
 * other list, clearing it first. Both methods lock on the instance, so adding keys and swapping
 * buffers never interleave. The keyboard mode is stored, and the keyboard counts as shown only in
 * IME mode.
 */
using static com.garvilin.Common.CommonNative;
using com.garvilin.Common.DI;
using System.Collections.Generic;
using System.Windows.Input;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class Keyboard : com.garvilin.Common.DI.IKeyboard
    {
        private List<KeyData> _data1 = new List<KeyData>();
        private List<KeyData> _data2 = new List<KeyData>();
        private KeyboardMode _mode;
        private bool _existPhysical;
        /// <summary>
        /// True while additions go to _data1 and false while they go to _data2.
        /// </summary>
        private bool _plane1 = true;
        public void AddKeys(KeyData key)
        {
            lock (this)
            {
                if (_plane1)
                {
                    _data1.Add(key);
                }else
                {
                    _data2.Add(key);
                }
            }
        }

        /// <summary>
        /// The returned list is not copied and stays intact until the next GetKeys call clears it.
        /// E.g. keys A and B are added and GetKeys returns [A,B]; key C then goes to _data2; the
        /// next GetKeys clears [A,B] and returns [C].
        /// </summary>
        public IEnumerable< KeyData> GetKeys()
        {
            lock (this)
            {
                if (_plane1)
                {
                    _plane1 = false;
                    _data2.Clear();
                    return _data1;
                }
                else
                {
                    _plane1 = true;
                    _data1.Clear();
                    return _data2;
                }
            }
        }


        public KeyboardMode KeyboardMode
        {
            get { return _mode; }
            set
            {
                _mode = value;
            }
        }

        public bool IsShowKeyboard
        {
            // Visibility follows KeyboardMode alone.
            get { return _mode == KeyboardMode.IME; }
            set
            { 
            }
        }

        public void ClearComposite()
        {
        }

        public void Backspace()
        {
        }

        public void OnFocus(bool isFocus)
        {
        }

        public bool IsExistPhysical
        {
            get { return _existPhysical; }
            set
            {
            }
        }

        public void StartMonitor()
        {
        }

        public void EndMonitor()
        {
        }
    }
}
