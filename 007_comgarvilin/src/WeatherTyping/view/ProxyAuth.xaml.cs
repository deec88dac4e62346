/*
 * Popup asking for a proxy ID and password. It is its own DataContext, and the password stays in
 * the password box. Text and password edits raise a change for IsCheck on the UI dispatcher so
 * bindings re-read it. OK or Enter closes with 1, and Cancel or Escape closes with 0. Showing the
 * popup puts focus on the ID field when no ID is set, otherwise on the password.
 */
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading.Tasks;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// ProxyAuth.xaml の相互作用ロジック
    /// </summary>
    public partial class ProxyAuth : CustomPopup, INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-properties, so setting Message or ID raises no PropertyChanged.
        /// </summary>
        public string Message { get; set; }
        public string ID { get; set; }
        public string Password
        {
            get
            {
                return _password.Password;
            }
            set
            {
                _password.Password = value;
            }
        }
        /// <summary>
        /// True only when ID is non-empty and the password box holds at least one character. The
        /// length is taken from SecurePassword, so the plain text is not read here.
        /// </summary>
        public bool IsCheck
        {
            get
            {
                if (string.IsNullOrEmpty(ID))
                    return false;
                if (_password.SecurePassword.Length == 0)
                    return false;
                return true;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public ProxyAuth()
        {
            InitializeComponent();

            DataContext = this;
        }
        protected void UpdateProperty()
        {
            UIDispatcher.UIDispatch(delegate
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsCheck"));
            });
        }
        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProperty();
        }
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateProperty();
        }
        protected void OnOK(object sender, RoutedEventArgs e)
        {
            Close(1);
        }
        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            Close(0);
        }

        /// <summary>
        /// Calls the base Show with its own load callback, which calls SetFocus and then focuses
        /// the ID box if ID is empty or the password box otherwise; the result comes from the base
        /// call.
        /// </summary>
        public override async Task<int> Show(UIElement owner, PlacementMode placement, LoadCallback OnLoad = null)
        {
            return await base.Show(owner, placement, delegate
            {
                SetFocus();
                if (string.IsNullOrEmpty(ID))
                    _id.Focus();
                else
                    _password.Focus();
            });
        }
        void OnKey(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter confirms through OnOK just as the OK button does.
                case Key.Enter:
                    OnOK(null, null);
                    break;
                // Escape cancels and is marked handled so it goes no further.
                case Key.Escape:
                    OnCancel(null, null);
                    e.Handled = true;
                    break;
            }
        }
    }
}
