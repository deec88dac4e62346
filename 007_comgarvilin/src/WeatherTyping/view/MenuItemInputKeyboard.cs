/*
 * Menu item model for choosing a keyboard and remapping keys for the current input method. Setting
 * CurrentInputMethod rebuilds KeyCustoms from the user key customisation in the shared config.
 * ShowKeyCustom and the change notifications then let the bound view show or hide the remapping
 * rows. The view code invokes the handler properties when the keyboard, a key code or help
 * changes.
 */
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;
using System;
using System.Linq;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemInputKeyboard : MenuItemBase
    {
        public MenuItemInputKeyboard() : base()
        {
        }
        public System.Collections.ObjectModel.ObservableCollection<InputKeyboard> InputKeyboards { get; set; }
        InputMethod _currentInputMethod;
        public InputMethod CurrentInputMethod
        {
            get
            {
                return _currentInputMethod;
            }
            set
            {
                // Init runs before the notification, so handlers of CurrentInputMethod already see
                // the rebuilt KeyCustoms.
                _currentInputMethod = value;
                Init();
                CallPropertyChanged("CurrentInputMethod");
            }
        }
        public InputKeyboard SelectedInputKeyboard { get; set; }
        public class KeyCustom
        {
            public string Label { get; set; }
            public WTKeyCode Key { get; set; }
        }
        System.Collections.ObjectModel.ObservableCollection<KeyCustom> _keyCustoms;
        public System.Collections.ObjectModel.ObservableCollection<KeyCustom> KeyCustoms
        {
            get
            {
                return _keyCustoms;
            }
            set
            {
                _keyCustoms = value;
                CallPropertyChanged("KeyCustoms");
            }
        }
        public bool ShowKeyCustom
        {
            get
            {
                // True when Init produced at least one row. It has no setter, so Init raises its
                // notification itself.
                return KeyCustoms.Count() > 0;
            }
        }
        public void Init()
        {
            // The first call creates the collection and notifies KeyCustoms. Later calls clear the
            // same collection, so bound lists stay attached to it.
            if (KeyCustoms == null)
            {
                KeyCustoms = new System.Collections.ObjectModel.ObservableCollection<KeyCustom>();
            }
            else
            {
                KeyCustoms.Clear();
            }
            // Rows are added only when the config holds a non-null customisation for this method;
            // otherwise the list stays empty. Each row is one name from the method's key filter,
            // paired with its currently mapped key.
            if (_currentInputMethod != null && WeatherTypingConfig.Instance.UserKeyCustom.ContainsKey(_currentInputMethod))
            {
                IKeyCustom keyCustom = WeatherTypingConfig.Instance.UserKeyCustom[_currentInputMethod];
                if (keyCustom != null)
                {
                    foreach (string key in _currentInputMethod.KeyFilter.GetNames())
                    {
                        KeyCustoms.Add(new KeyCustom
                        {
                            Label = key,
                            Key = keyCustom.GetMappedKey(key)
                        });
                    }
                }
            }
            CallPropertyChanged("ShowKeyCustom");
        }
        public EventHandler InputKeyboardChanged { get; set; }
        public EventHandler InputKeyCodeChanged { get; set; }
        public delegate void GotFocusHandler(object sender);
        /// <summary>
        /// ID with a fixed suffix; for example, ID "kb" gives "kb_Error".
        /// </summary>
        public string ErrorID { get { return ID + "_Error"; } }
        public HelpHandler HelpClicked { get; set; }
    }
}
