/*
 * Lets the player edit the lobby profile (name, color, input level, status, link and, optionally,
 * password), then saves it to LobbyConfig and sends the change through the lobby client. Init
 * fills the level list and the status list and selects the stored values. Text, selection and
 * password events all go through OnChangeText or UpdateProperty, which raise a change for
 * IsExecuteEnabled so bindings re-run validation. OnExecute copies the edited values into
 * LobbyConfig.Instance, updates GameInfo, sends the change, shows a message, closes the control
 * and calls OnComplete. Client must be assigned before executing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;
using com.garvilin.WeatherTyping.input;
using System;
using System.ComponentModel;
using com.garvilin.WeatherTyping.model;
using Key = System.Windows.Input.Key;

namespace com.garvilin.Lobby.view
{
    /// <summary>
    /// ChangeUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeUser : INotifyPropertyChanged
    {
        public delegate void CompleteCallback();

        /// <summary>
        /// Called at the end of OnExecute when set; closing with Escape does not call it.
        /// </summary>
        public CompleteCallback OnComplete;
        public string _playerName = "";

        protected Color _playerColor;
        /// <summary>
        /// Bound to the level and status boxes; Init clears and refills both lists.
        /// </summary>
        private ObservableCollection<DisplayLevel> _levelitems = new ObservableCollection<DisplayLevel>();
        private ObservableCollection<Status> _statusItem = new ObservableCollection<Status>();
        private DisplayLevel _level;
        protected String _playerStatus;
        public String _playerLink = "";
        private bool _isLobby;
        /// <summary>
        /// Does not enable password checks by itself; see IsChangePassword.
        /// </summary>
        private bool _isChangePassword;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChangeUser()
        {
            InitializeComponent();

            // Makes the XAML bindings resolve against the properties of this instance.
            DataContext = this;
        }

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// Each setter here raises PropertyChanged with its own name, even when the new value
        /// equals the old one.
        /// </summary>
        public string PlayerName
        {
            get { return _playerName; }
            set
            {
                _playerName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerName"));
                }
            }
        }

        public Color PlayerColor
        {
            get { return _playerColor; }
            set
            {
                _playerColor = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerColor"));
                }
            }
        }

        public ObservableCollection<DisplayLevel> LevelItems
        {
            get { return _levelitems; }
            set
            {
                _levelitems = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LevelItems"));
                }
            }
        }

        public DisplayLevel Level
        {
            get { return _level; }
            set
            {
                _level = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Level"));
                }
            }
        }

        public String PlayerStatus
        {
            get { return _playerStatus; }
            set
            {
                _playerStatus = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerStatus"));
                }
            }
        }

        public bool IsLobby
        {
            get { return _isLobby; }
            set
            {
                _isLobby = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsLobby"));
                }
            }
        }

        public bool IsChangePassword
        {
            // True only when both IsLobby and the flag are set. For example, with IsLobby false
            // and the flag true, it returns false and IsExecuteEnabled skips the password checks.
            // Setting IsLobby raises no change for this property.
            get { return IsLobby && _isChangePassword; }
            set
            {
                _isChangePassword = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsChangePassword"));
                }
            }
        }

        public ObservableCollection<Status> StatusItem
        {
            get { return _statusItem; }
            set
            {
                _statusItem = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StatusItem"));
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to the password box and raise no PropertyChanged;
        /// OnPasswordChanged calls UpdateProperty instead.
        /// </summary>
        public string PlayerPassword
        {
            get { return _password.Password; }
            set { _password.Password = value; }
        }

        public string PlayerPasswordConfirm
        {
            get { return _passwordConfirm.Password; }
            set { _passwordConfirm.Password = value; }
        }

        public String PlayerLink
        {
            get { return _playerLink; }
            set
            {
                _playerLink = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PlayerLink"));
                }
            }
        }

        /// <summary>
        /// Holds the message from the last IsExecuteEnabled evaluation; it is empty when that
        /// evaluation passed.
        /// </summary>
        private String _error;
        public String Error
        {
            get { return _error; }
            set
            {
                _error = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Error"));
            }
        }

        /// <summary>
        /// OnExecute sends the change through its ClientInstance.
        /// </summary>
        public LobbyCS Client { get; set; }

        #endregion

        /// <summary>
        /// One entry of the level list: Label is shown, and Name is the value stored in
        /// LobbyConfig.DisplayLevel.
        /// </summary>
        public class DisplayLevel
        {
            public String Name { get; set; }
            public String Label { get; set; }
        }

        public void Init()
        {
            LevelItems.Clear();
            DisplayLevel select = null;

            // The automatic entry sits at index 0 with an empty Name and is the fallback
            // selection.
            LevelItems.Add(new DisplayLevel
                {
                    Label = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "OptionLevelAuto"),
                    Name = ""
                });

            foreach (var method in InputMethodManager.Instance.getFactory())
            {
                // Name combines the method's author and name through InputMethod.GetString, so it
                // matches the format stored in the config.
                DisplayLevel d = new DisplayLevel
                    {
                        Label = method.GetInputMethod().Name,
                        Name = InputMethod.GetString(method.GetInputMethod().Author,
                            method.GetInputMethod().Name)
                    };
                LevelItems.Add(d);
                // If several entries match, the last one wins.
                if (LobbyConfig.Instance.DisplayLevel == d.Name)
                {
                    select = d;
                }
            }

            // The automatic entry is never compared, so a stored empty level leaves select null
            // and index 0, the automatic entry, is selected.
            if (select == null)
            {
                _levelbox.SelectedIndex = 0;
            }
            else
            {
                _levelbox.SelectedValue = select;
            }

            // Captured before the list is cleared, so the comparison below uses the status held on
            // entry.
            string selectedStatus = PlayerStatus;
            StatusItem.Clear();

            Status selectedItem = null;

            foreach (var status in LobbyConfig.Instance.Statuses)
            {
                StatusItem.Add(status);

                // Exact, case-sensitive match, unlike MatchesPlayerStatus. If nothing matches, the
                // status box selection is left as it is.
                if (status.Label == selectedStatus)
                {
                    selectedItem = status;
                }
            }


            if (selectedItem != null)
            {
                _statusbox.SelectedItem = selectedItem;
            }
        }

        /// <summary>
        /// Evaluating this getter also sets Error. The checks run in order and the first failure
        /// wins. For example, name "a" with a password change, password "x" and confirm "y" gives
        /// ErrorPlayerPasswordMatch.
        /// </summary>
        public bool IsExecuteEnabled
        {
            get
            {
                if (PlayerName == string.Empty)
                {
                    Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorPlayerName");
                    return false;
                }

                if (IsChangePassword)
                {
                    if (PlayerPassword == string.Empty)
                    {
                        Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorPlayerPassword");
                        return false;
                    }

                    if (PlayerPasswordConfirm == string.Empty)
                    {
                        Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorPlayerPasswordConfirm");
                        return false;
                    }

                    if (PlayerPasswordConfirm != PlayerPassword)
                    {
                        Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorPlayerPasswordMatch");
                        return false;
                    }
                }

                Error = "";
                return true;
            }
        }

        protected void UpdateProperty()
        {
            // Raises the notification on the UI thread so bindings re-read IsExecuteEnabled, which
            // re-validates and refreshes Error.
            UIDispatcher.UIDispatch(()=>
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsExecuteEnabled"));
                });
        }

        // Propertyの更新
        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProperty();
        }

        protected void OnPlayerColor(object sender, MouseButtonEventArgs e)
        {
            // The picker is disposed when the block ends, and its choice is applied only when Show
            // returns true.
            using (var picker = new Common.UI.ColorPicker())
            {
                picker.Selected = PlayerColor;
                // Kept true while the picker is shown and reset after it returns.
                StaysOpen = true;
                if (picker.Show(Application.Current.MainWindow))
                {
                    PlayerColor = picker.Selected;
                }
                StaysOpen = false;
            }
        }

        #region コールバック
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateProperty();
        }

        protected async void OnExecute(object sender, RoutedEventArgs e)
        {
            // Pulls the current status text and the selected level into PlayerStatus and Level
            // before they are saved.
            OnChangeText(null, null);
            LobbyConfig.Instance.DisplayLevel = Level.Name;
            LobbyConfig.Instance.PlayerName = PlayerName;
            LobbyConfig.Instance.PlayerPassword = PlayerPassword;
            LobbyConfig.Instance.PlayerPasswordConfirm = PlayerPasswordConfirm;
            LobbyConfig.Instance.PlayerColor = PlayerColor;
            LobbyConfig.Instance.PlayerLink = PlayerLink;

            // Adds the typed status only if no entry matches it ignoring case. For example, "Busy"
            // is not added when "busy" already exists.
            if (StatusItem.Count(MatchesPlayerStatus) == 0)
            {
                StatusItem.Add(new Status
                    {
                        Label = PlayerStatus,
                        IsDefault = false
                    });
            }

            // The config's status list is replaced with the list edited here.
            LobbyConfig.Instance.Statuses.Clear();
            LobbyConfig.Instance.Statuses.AddRange(StatusItem);

            // Awaited first, so the Version and PlayerInfo read below reflect the new config.
            await GameInfo.Instance.Update(LobbyConfig.Instance);

            Client.ClientInstance.Change(GameInfo.Instance.Version.ToString(), PlayerName,
                PlayerName, PlayerPassword, PlayerColor,
                PlayerStatus, GameInfo.Instance.PlayerInfo, PlayerLink);

            await
                MainWindow.Instance.OnInformation(ResourceManager.Instance.GetString(CommonLobby.ResourceModule,
                    "LobbyChanged"));

            // The control closes only after the information message has been awaited.
            if (IsOpen)
            {
                IsOpen = false;
            }

            if (OnComplete != null)
            {
                OnComplete();
            }
        }

        /// <summary>
        /// True while either password box has focus.
        /// </summary>
        public bool IsEdit()
        {
            if (_password.IsFocused)
            {
                return true;
            }
            if (_passwordConfirm.IsFocused)
            {
                return true;
            }
            return false;
        }

        private void OnKey(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Saves only when validation passes. OnExecute is async void and runs without
                    // being awaited here.
                    if (IsExecuteEnabled)
                    {
                        OnExecute(null, null);
                    }
                    break;
                case Key.Escape:
                    // Closes without saving and marks the key as handled.
                    IsOpen = false;
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Syncs the status text and level selection into the bound properties and re-validates.
        /// </summary>
        private void OnChangeText(object sender, TextChangedEventArgs e)
        {
            PlayerStatus = _statusbox.Text;
            Level = _levelbox.SelectedItem as DisplayLevel;

            UpdateProperty();
        }

        /// <summary>
        /// Selection changes in the level box take the same path as text edits.
        /// </summary>
        private void OnLevelChanged(object sender, SelectionChangedEventArgs e)
        {
            OnChangeText(null, null);
        }

        /// <summary>
        /// Selection changes in the status box take the same path as text edits.
        /// </summary>
        private void OnStatusChanged(object sender, SelectionChangedEventArgs e)
        {
            OnChangeText(null, null);
        }

        private void OnPasswordOn(object sender, RoutedEventArgs e)
        {
            // Turning the option on makes the password checks in IsExecuteEnabled apply; the next
            // line re-validates.
            IsChangePassword = true;
            UpdateProperty();
        }

        private void OnPasswordOff(object sender, RoutedEventArgs e)
        {
            // Turning the option off drops the password checks and re-validates.
            IsChangePassword = false;
            UpdateProperty();
        }

        private void OnDeleteStatus(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the Status. It is removed from both the config and the list
            // at once, without waiting for OnExecute.
            Button button = sender as Button;
            LobbyConfig.Instance.Statuses.Remove((Status) button.Tag);
            StatusItem.Remove((Status) button.Tag);
        }
        #endregion

        private bool MatchesPlayerStatus(Status x)
        {
            // Compares using the invariant culture and ignoring case.
            return x.Label.Equals(PlayerStatus,StringComparison.InvariantCultureIgnoreCase);
        }
}

}
