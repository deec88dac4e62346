/*
 * A Xamarin.Forms grid that hosts a control named _main and acts as an on/off button. Each click
 * flips IsChecked, which recolors _main, and then raises Toggled with the new state. The focus and
 * unfocus handlers forward to FocusChanged as true or false. ButtonText is a bindable property
 * that the XAML can reach because the constructor binds _main to this instance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleButton : Grid
    {
        public delegate void ToggledEvent(bool toggled);
        public delegate void FocuseChangedEvent(bool focused);

        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create("ButtonText", typeof(string), typeof(ToggleButton), "");

        public string ButtonText
        {
            set
            {
                SetValue(ButtonTextProperty, value);
            }
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }
        }

        private bool _isChecked = false;
        /// <summary>
        /// The setter runs on every assignment, even when the value is unchanged, and it writes to
        /// _main, so it can only be used after InitializeComponent. Checked gives a light-blue
        /// border with red text; unchecked gives a transparent border with white text.
        /// </summary>
        public bool IsChecked
        {
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");

                if (_isChecked)
                {
                    _main.BorderColor = Color.FromRgb(126, 180, 234);
                    _main.TextColor = Color.Red;
                }
                else
                {
                    _main.BorderColor = Color.Transparent;
                    _main.TextColor = Color.White;
                }

            }
            get
            {
                return _isChecked;
            }
        }
        public event ToggledEvent Toggled;
        public event FocuseChangedEvent FocusChanged;

        public ToggleButton()
        {
            InitializeComponent();
            _main.BindingContext = this;


        }

        public void OnClick(object sender, EventArgs e)
        {
            // The state flips before Toggled fires, so handlers receive the state after the click.
            IsChecked = !IsChecked;
            Toggled?.Invoke(IsChecked);
        }

        public void OnFocused(object sender, FocusEventArgs e)
        {
            FocusChanged?.Invoke(true);
        }

        public void OnUnfocused(object sender, FocusEventArgs e)
        {
            FocusChanged?.Invoke(false);
        }

    }
}
