/*
 * Popup form for changing the player's lobby profile: name, password with confirmation, colour and
 * link. The popup is its own DataContext, so bindings read the notifying properties, while the two
 * passwords live directly in the password boxes. Text and password edits raise a change for
 * IsExecuteEnabled on the UI dispatcher, and re-reading that getter runs the validation and fills
 * Error. Executing sends the change through the lobby client, copies the values into the config,
 * waits for an information message and then closes.
 */
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using System;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// ChangeUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeUser : CustomPopup, INotifyPropertyChanged
    {
        public string _playerName = "";
        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                _playerName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerName"));
            }
        }
        protected Color _playerColor;
        public Color PlayerColor
        {
            get
            {
                return _playerColor;
            }
            set
            {
                _playerColor = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerColor"));
            }
        }
        /// <summary>
        /// Reads and writes the password box directly rather than a backing field, so no change
        /// notification is raised here; OnPasswordChanged triggers the refresh instead.
        /// </summary>
        public string PlayerPassword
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
        public string PlayerPasswordConfirm
        {
            get
            {
                return _passwordConfirm.Password;
            }
            set
            {
                _passwordConfirm.Password = value;
            }
        }
        public string _playerLink = "";
        public string PlayerLink
        {
            get
            {
                return _playerLink;
            }
            set
            {
                _playerLink = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerLink"));
            }
        }

        private string _error;
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Error"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ChangeUser()
        {
            InitializeComponent();

            DataContext = this;
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure wins: its message goes into Error and
        /// false is returned, while passing all of them clears Error. For example, name "a",
        /// password "x" and confirm "y" pass the first three checks and stop at
        /// ErrorPlayerPasswordMatch. Reading this property therefore changes Error as a side
        /// effect.
        /// </summary>
        public bool IsExecuteEnabled
        {
            get
            {
                if (PlayerName == string.Empty)
                {
                    Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerName");
                    return false;
                }
                if (PlayerPassword == string.Empty)
                {
                    Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPassword");
                    return false;
                }
                if (PlayerPasswordConfirm == string.Empty)
                {
                    Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPasswordConfirm");
                    return false;
                }
                if (PlayerPasswordConfirm != PlayerPassword)
                {
                    Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPasswordMatch");
                    return false;
                }

                Error = "";
                return true;
            }
        }
        /// <summary>
        /// Notifies IsExecuteEnabled on the UI dispatcher so bound controls re-evaluate the getter,
        /// which also refreshes Error.
        /// </summary>
        protected void UpdateProperty()
        {
            UIDispatcher.UIDispatch(delegate
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsExecuteEnabled"));
            });
        }
        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProperty();
        }
        protected void OnPlayerColor(object sender, MouseButtonEventArgs e)
        {
            // StaysOpen is held true while the colour picker is shown and set back to false
            // afterwards. The colour changes only when Show returns true, and the using block
            // disposes the picker.
            using (ColorPicker cp = new ColorPicker() { Selected = PlayerColor })
            {
                StaysOpen = true;
                if (cp.Show(Application.Current.MainWindow))
                    PlayerColor = cp.Selected;
                StaysOpen = false;
            }
        }
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateProperty();
        }

        /// <summary>
        /// The change request is sent without waiting for a reply, and then the entered values,
        /// both password fields included, are stored in the config. PlayerName is passed in two
        /// argument positions. The popup closes only after the information message task finishes.
        /// OnKey calls this with null arguments, which the body never reads.
        /// </summary>
        protected async void OnExecute(object sender, RoutedEventArgs e)
        {
            LobbyClient client = WeatherTypingApplication.Instance.WTClient.ClientInstance;
            int version = WeatherTypingApplication.Instance.GetVersion().GetVersion();
            client.Change(version.ToString(), PlayerName, PlayerName, PlayerPassword, PlayerColor, "", WeatherTypingApplication.Instance.WTClient.PlayerInfo, PlayerLink);

            WeatherTypingConfig.Instance.PlayerName = PlayerName;
            WeatherTypingConfig.Instance.PlayerPassword = PlayerPassword;
            WeatherTypingConfig.Instance.PlayerPasswordConfirm = PlayerPasswordConfirm;
            WeatherTypingConfig.Instance.PlayerColor = PlayerColor;
            WeatherTypingConfig.Instance.PlayerLink = PlayerLink;

            Task task = WeatherTypingApplication.Instance.OnInformation(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "LobbyChanged"));
            await task;

            IsOpen = false;
        }
        /// <summary>
        /// True when the password, confirmation or link box holds keyboard focus; the name field is
        /// not checked.
        /// </summary>
        public bool IsEdit()
        {
            if (_password.IsFocused)
                return true;
            if (_passwordConfirm.IsFocused)
                return true;
            if (_link.IsFocused)
                return true;
            return false;
        }
        void OnKey(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter executes only when validation passes; otherwise it does nothing and the
                // key is left unhandled.
                case Key.Enter:
                    if (IsExecuteEnabled)
                        OnExecute(null, null);
                    break;
                // Escape closes the popup and is marked handled so it goes no further.
                case Key.Escape:
                    IsOpen = false;
                    e.Handled = true;
                    break;
            }
        }
    }
}
