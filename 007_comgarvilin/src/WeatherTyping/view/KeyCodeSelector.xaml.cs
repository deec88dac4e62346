/*
 * A grid control that captures a key code when the user checks a toggle and presses a key. While
 * the toggle is checked, the control registers itself as keyboard listener on its nearest
 * MenuItemInputKeyboardUI ancestor, and OnKey writes the pressed key into the two-way KeyCode
 * property. Unchecking the toggle, losing focus, or pressing any key other than escape unregisters
 * it. KeyCodeDisplay depends on both the toggle and KeyCode, so it is re-notified after each of
 * these steps.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyCodeSelector : Grid , IKeyboardListener
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            propertyName: "Label",
            returnType: typeof(string),
            declaringType: typeof(KeyCodeSelector),
            defaultValue: "",
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Every change, whether it comes from the setter or from a binding, runs OnChangedKeyCode.
        /// </summary>
        public static readonly BindableProperty KeyCodeProperty = BindableProperty.Create(
            propertyName: "KeyCode",
            returnType: typeof(WTKeyCode),
            declaringType: typeof(KeyCodeSelector),
            defaultBindingMode: BindingMode.TwoWay,
            defaultValue: WTKeyCode.NONE,
            propertyChanged: OnChangedKeyCode);

        public event EventHandler KeyCodeChanged;

        public KeyCodeSelector ()
		{
			InitializeComponent ();
            // Points bindings inside _main at this control, so they resolve KeyCodeDisplay and
            // Label here.
            _main.BindingContext = this;

        }

        public string Label {
			get { return (string)GetValue (LabelProperty); }
			set { SetValue (LabelProperty, value); }
		}

        /// <summary>
        /// Shows the resource prompt while capturing and the enum name of KeyCode otherwise.
        /// </summary>
        public string KeyCodeDisplay {
            get
            {
                if (_toggle.IsChecked)
                {
                    return ResourceManager.Instance.GetString("InputMethodKeyEdit");
                }
                else
                {
                    return KeyCode.ToString();
                }
            }
        }
        public WTKeyCode KeyCode
        {
            get { return (WTKeyCode)GetValue(KeyCodeProperty); }
            set {
                SetValue(KeyCodeProperty, value);
                OnPropertyChanged(nameof(KeyCodeDisplay));
            }
        }

        /// <summary>
        /// Runs for each value change, including changes made through a binding that never touch
        /// the KeyCode setter. This keeps KeyCodeChanged firing and the display refreshing in every
        /// case; the sender and args passed are null.
        /// </summary>
        private static void OnChangedKeyCode(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as KeyCodeSelector).KeyCodeChanged?.Invoke(null, null);
            (bindable as KeyCodeSelector).OnPropertyChanged(nameof(KeyCodeDisplay));
        }

        /// <summary>
        /// Walks up the Parent links until it reaches a MenuItemInputKeyboardUI and returns that
        /// element.
        /// </summary>
        private MenuItemInputKeyboardUI GetUI()
        {
            Element owner = this;
            while((owner = owner.Parent) is MenuItemInputKeyboardUI == false);
            return (MenuItemInputKeyboardUI)owner;
        }
        /// <summary>
        /// Checking the toggle registers this control for key input, and unchecking it unregisters
        /// the control.
        /// </summary>
        public void OnToggle(bool toggled)
        {
            if (toggled) {
                GetUI().SetKeyboardListener(this);
            }
            else
            {
                GetUI().ClearKeyboardListener(this);

            }
            OnPropertyChanged(nameof(KeyCodeDisplay));
        }
        public void OnFocusChanged(bool focused)
        {
            if (!focused)
            {
                _toggle.IsChecked = false;
                GetUI().ClearKeyboardListener(this);
                OnPropertyChanged(nameof(KeyCodeDisplay));
            }
        }
        /// <summary>
        /// Acts only while capturing. Escape is stored as the key code but leaves capture on and
        /// the listener registered, while any other key ends capture. Returns true while capturing
        /// and false otherwise.
        /// </summary>
        public bool OnKey(int key)
        {
            if (_toggle.IsChecked)
            {
                KeyCode = (WTKeyCode)key;
                if (key != (int)WTKeyCode.ESCAPE)
                {
                    _toggle.IsChecked = false;
                    GetUI().ClearKeyboardListener(this);
                    OnPropertyChanged(nameof(KeyCodeDisplay));
                }
                return true;
            }
            return false;

        }
        /// <summary>
        /// Composition and commit text are ignored; both methods always return true.
        /// </summary>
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
