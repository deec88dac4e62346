/*
 * View code for the keyboard menu item. It follows the bound MenuItemInputKeyboard, shows the
 * keyboard stored in the config for the current input method, and rewrites the item's description
 * for the selected keyboard. It forwards picker, key-code and help events to the item's handler
 * properties. As a keyboard listener, it passes key presses on to one registered key-code
 * selector.
 */
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using System;
using System.ComponentModel;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemInputKeyboardUI : ContentView, IKeyboardListener
    {
        public MenuItemInputKeyboardUI()
        {
            InitializeComponent();
            BindingContextChanged += OnMenuItem;
            // Runs before any binding context is set, so it returns at the item check; later
            // updates come through OnPropertyChanged when the item's CurrentInputMethod is set.
            OnCurrentInputMethodChanged();
        }
        public LayoutConditionManager LayoutManager { set { value.AddElement(_content); } }
        private bool _first = true;
        private void OnMenuItem(object sender, EventArgs e)
        {
            MenuItemInputKeyboard item = BindingContext as MenuItemInputKeyboard;
            if (item != null)
            {
                // Subscribes each time the binding context changes to a MenuItemInputKeyboard, so
                // a later CurrentInputMethod assignment selects the stored keyboard again.
                item.PropertyChanged += OnPropertyChanged;
            }
        }
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentInputMethod"))
            {
                OnCurrentInputMethodChanged();
            }
        }
        private void OnCurrentInputMethodChanged()
        {
            MenuItemInputKeyboard item = BindingContext as MenuItemInputKeyboard;
            if (item == null)
            {
                return;
            }
            if (item.CurrentInputMethod == null)
            {
                return;
            }
            // With no stored keyboard for this method, SelectedInputKeyboard and the picker both
            // keep their previous values.
            if (WeatherTypingConfig.Instance.UserKeyboard.ContainsKey(item.CurrentInputMethod))
            {
                item.SelectedInputKeyboard = WeatherTypingConfig.Instance.UserKeyboard[item.CurrentInputMethod];
                _picker.SelectedItem = item.SelectedInputKeyboard;
            }
        }
        string descOrg;
        private void OnInputKeyboardChanged(object sender, EventArgs e)
        {
            var item = BindingContext as MenuItemInputKeyboard;
            if (item != null)
            {
                // The item's description is captured on the first call and reused. Each later
                // selection rebuilds from this base text instead of adding onto the previous
                // keyboard's details.
                if (descOrg == null)
                {
                    descOrg = item.Description;
                }
                string desc = descOrg;
                // Details are added only for an InputKeyboardImpl selection. The Memo and Author
                // lines appear only when non-empty, each after its format resource.
                if (item.SelectedInputKeyboard is InputKeyboardImpl keyboard)
                {
                    desc += System.Environment.NewLine + ResourceManager.Instance.GetString("RuleCurrent")
                        + System.Environment.NewLine + keyboard.Name + System.Environment.NewLine;
                    if (keyboard.Memo != null && keyboard.Memo != "")
                    {
                        desc += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                        desc += keyboard.Memo + System.Environment.NewLine;
                    }
                    if (keyboard.Author != null && keyboard.Author != "")
                    {
                        desc += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                        desc += keyboard.Author;
                    }
                }
                item.Description = desc;
                // The first call only sets the description; the item's InputKeyboardChanged
                // handler is raised from the second call on.
                if (!_first)
                {
                    item.InputKeyboardChanged?.Invoke(sender, e);
                }
                _first = false;
            }
        }
        private void OnKeyCodeChanged(object sender, EventArgs e)
        {
            MenuItemInputKeyboard item = BindingContext as MenuItemInputKeyboard;
            // Forwarded with null sender and arguments, so handlers cannot tell which selector
            // changed.
            item?.InputKeyCodeChanged?.Invoke(null, null);
        }
        private DataTemplate CreateKeyCustomTemplate()
        {
            return new DataTemplate(() =>
            {
                var selector = new KeyCodeSelector();
                selector.Margin = new Thickness(0, 10, 0, 0);
                selector.SetBinding(KeyCodeSelector.LabelProperty, "Label");
                // Two-way binding, so a code chosen in the selector is written back into the row's
                // KeyCustom.Key.
                selector.SetBinding(KeyCodeSelector.KeyCodeProperty, "Key", BindingMode.TwoWay);
                selector.KeyCodeChanged += OnKeyCodeChanged;
                return selector;
            });
        }
        void OnHelp(object sender, EventArgs e)
        {
            MenuItemInputKeyboard item = BindingContext as MenuItemInputKeyboard;
            item?.HelpClicked?.Invoke(sender);
        }
        IKeyboardListener _keycodeSelecter = null;
        public void SetKeyboardListener(IKeyboardListener keycodeSelector)
        {
            _keycodeSelecter = keycodeSelector;
        }
        public void ClearKeyboardListener(IKeyboardListener keycodeSelector)
        {
            // Clears only when the caller is the listener currently held, so a call from an
            // earlier selector cannot remove one registered after it.
            if (_keycodeSelecter == keycodeSelector) _keycodeSelecter = null;
        }
        public bool OnKey(int key)
        {
            // Key presses go only to the registered listener; with none registered, false is
            // returned.
            if (_keycodeSelecter != null)
            {
                return _keycodeSelecter.OnKey(key);
            }
            return false;
        }
        public bool OnComposing(string text)
        {
            return true;
        }
        public bool OnCommit(string text)
        {
            return true;
        }
    }
}
