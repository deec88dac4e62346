/*
 * Shows the stored player name and password each time it opens, through properties bound to the
 * popup. OK writes both back to the config and closes, while cancel closes without writing. Either
 * way the popup is closed before CloseCallback runs.
 */
using System;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// Asks the web ranking's player name and password, kept as the game's player. Closing tells
    /// CloseCallback whether it was cancelled.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : Popup
    {
        public delegate void CloseHandler(bool cancel);

        public event CloseHandler CloseCallback;

        private string _playerName;
        private string _playerPassword;

        /// <summary>
        /// OnPropertyChanged lets the bound fields show values set in code, as Open sets them.
        /// </summary>
        public string PlayerName
        {
            get { return _playerName; }
            set { _playerName = value; OnPropertyChanged(nameof(PlayerName)); }
        }

        public string PlayerPassword
        {
            get { return _playerPassword; }
            set { _playerPassword = value; OnPropertyChanged(nameof(PlayerPassword)); }
        }

        public Login()
        {
            InitializeComponent();
            BindingContext = this;
        }

        protected override bool Open()
        {
            // Reloaded before base.Open so the fields show the config's values, not text left from
            // an earlier, cancelled opening.
            PlayerName = WeatherTypingConfig.Instance.PlayerName;
            PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
            return base.Open();
        }

        private void OnOK(object sender, EventArgs e)
        {
            WeatherTypingConfig.Instance.PlayerName = PlayerName;
            WeatherTypingConfig.Instance.PlayerPassword = PlayerPassword;
            IsOpen = false;
            CloseCallback?.Invoke(false);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            IsOpen = false;
            CloseCallback?.Invoke(true);
        }

        /// <summary>
        /// Enter acts as OK and Escape as cancel.
        /// </summary>
        public bool OnKey(int key)
        {
            // Returning true tells the caller the key was used; any other key returns false and
            // leaves the popup as it is.
            switch (key)
            {
                case Common.IO.KeyCode.Enter:
                    // Null sender and args are passed because the handlers read neither.
                    OnOK(null, null);
                    return true;
                case Common.IO.KeyCode.Escape:
                    OnCancel(null, null);
                    return true;
            }
            return false;
        }
    }
}
