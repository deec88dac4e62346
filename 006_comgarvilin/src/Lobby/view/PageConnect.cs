/*
 * Backs a WPF page where the player chooses to host or join a lobby, enters name, password, color
 * and link, and is then sent to the "Chat" page. The page shows a two-item host/client list.
 * Picking host connects at once. Picking client waits for OnJoin or Commit, which run only when
 * IsJoinEnabled passes. Init loads player settings from LobbyConfig; if a LobbyCS client already
 * exists for the same connect method, it restores the selection and navigates to Chat without
 * reconnecting, using the _noinit flag. OnConnect saves the settings, sets up the LobbyCS
 * singleton and registers a join callback. Subclasses fill in the virtual hooks: method key, root
 * grid, selection access, names, client/server factories and validation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.garvilin.Common.Log;
using com.garvilin.Common.UI;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
    public class PageConnect : PageDetail
    {
        /// <summary>
        /// One entry of the host/client choice list; Host true means this player runs the lobby,
        /// Label is the text shown for the entry.
        /// </summary>
        public class HostClient
        {
            public string Label { get; set; }
            public bool Host { get; set; }
        }
        /// <summary>
        /// Key compared with LobbyConfig.ConnectMethod in Init; OnConnect also checks it against
        /// "Lan" to set IsLan and against "Internet" to set CreateApp, and the empty base value
        /// matches neither.
        /// </summary>
        protected virtual string GetConnectMethod()
        {
            return "";
        }
        /// <summary>
        /// A null result means nothing is selected; IsClientVisible, OnHostClientChanged and the
        /// subclasses' InputCheck all treat null that way.
        /// </summary>
        protected virtual PageConnect.HostClient GetSelected()
        {
            return null;
        }
        protected virtual Grid GetRoot()
        {
            return null;
        }
        protected virtual void SetSelected(HostClient item)
        {
        }
        protected virtual string CreateAppName()
        {
            return "";
        }
        protected virtual string CreateHostName()
        {
            return "";
        }
        protected virtual LobbyClient CreateLobbyClient()
        {
            return null;
        }
        protected virtual LobbyServer CreateLobbyServer()
        {
            return null;
        }
        protected virtual UPnP CreateUPnP()
        {
            return null;
        }
        protected virtual int GetPort()
        {
            return 0;
        }

        #region INotifyPropertyChanged Member
        /// <summary>
        /// Overrides the abstract event from PageDetail; raised by the property setters and by
        /// UpdateProperty.
        /// </summary>
        public override event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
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
        public virtual string PlayerPassword { get; set; }
        public virtual string PlayerPasswordConfirm { get; set; }
        public virtual bool RequirePassword()
        {
            return false;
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
        /// <summary>
        /// Switching to true clears name and both password fields so a new account can be entered;
        /// switching to false restores the saved values from LobbyConfig. UpdateProperty then
        /// re-checks whether joining is allowed.
        /// </summary>
        public virtual bool IsCreateUser
        {
            get { return _isCreateUser; }
            set
            {
                _isCreateUser = value;
                if (_isCreateUser)
                {
                    PlayerName = "";
                    PlayerPassword = "";
                    PlayerPasswordConfirm = "";
                }
                else
                {
                    PlayerName = LobbyConfig.Instance.PlayerName;
                    PlayerPassword = LobbyConfig.Instance.PlayerPassword;
                    PlayerPasswordConfirm = LobbyConfig.Instance.PlayerPasswordConfirm;
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsCreateUser"));
                }
                UpdateProperty();
            }
        }
        public virtual string PlayerLink { get; set; }
        public ObservableCollection<HostClient> HostClients { get; set; }
        public string AppName
        {
            get { return _appName; }
            set
            {
                _appName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AppName"));
                }
            }
        }
        public string HostName
        {
            get { return _hostName; }
            set
            {
                _hostName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("HostName"));
                }
            }
        }
        protected virtual bool InputCheck()
        {
            return false;
        }
        /// <summary>
        /// True only while this page is the parent's current page and the subclass InputCheck
        /// passes; InputCheck can set or clear _parent.Error, so reading this property also updates
        /// the shown error.
        /// </summary>
        public bool IsJoinEnabled
        {
            get
            {
                if (_parent.Current != this)
                {
                    return false;
                }
                if (!InputCheck())
                {
                    return false;
                }
                return true;
            }
        }
        public override bool Check()
        {
            return false;
        }
        /// <summary>
        /// Client-only controls are shown only when the client entry is selected; they are
        /// collapsed when nothing or the host entry is selected.
        /// </summary>
        public Visibility IsClientVisible
        {
            get
            {
                if (GetSelected() == null)
                {
                    return Visibility.Collapsed;
                }
                if (GetSelected().Host == true)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public string _playerName = "";
        protected Color _playerColor;
        public string _playerLink = "";
        public string _appName;
        public string _hostName = "";
        private bool _isCreateUser;

        protected PageMain _parent;
        /// <summary>
        /// Set by Init when it restores an existing connection, so the next OnHostClientChanged
        /// only clears it instead of cancelling or starting a connection.
        /// </summary>
        protected bool _noinit;

        public PageConnect(PageMain parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Must run before Init, which picks HostClients[0] as the host entry and HostClients[1] as
        /// the client entry.
        /// </summary>
        public void Create()
        {
            HostClients = new ObservableCollection<HostClient>() {
                new HostClient() { Host = true, Label = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectServerClientNo") },
                new HostClient() { Host = false, Label = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectServerClientYes") },
            };
        }
        public override void Init()
        {
            LobbyConfig.Instance.SizeManager.SplitterInit(GetRoot());
            PlayerName = LobbyConfig.Instance.PlayerName;
            PlayerPassword = LobbyConfig.Instance.PlayerPassword;
            PlayerPasswordConfirm = LobbyConfig.Instance.PlayerPasswordConfirm;
            PlayerColor = LobbyConfig.Instance.PlayerColor;
            PlayerLink = LobbyConfig.Instance.PlayerLink;
            // Restores only when a lobby client is already running and was started with this
            // page's connect method.
            if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null && LobbyConfig.Instance.ConnectMethod == GetConnectMethod())
            {
                // Set before SetSelected so that, if the selection change reaches
                // OnHostClientChanged, no second host connection is opened.
                _noinit = true;
                if (LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Host)
                {
                    SetSelected(HostClients[0]);
                }
                else
                {
                    SetSelected(HostClients[1]);
                }
                AppName = LobbyCS.Instance.AppName;
                HostName = LobbyCS.Instance.LobbyHost;
                _parent.NavigateTo("Chat", false);
            }
            else
            {
                // Clears the selection and calls the handler directly; with a null selection it
                // only refreshes IsJoinEnabled and IsClientVisible.
                SetSelected(null);
                OnHostClientChanged(null, null);
            }
        }
        /// <summary>
        /// Cancelling while in create-user mode only leaves that mode (restoring the saved values)
        /// and writes nothing; any other call copies the current fields into LobbyConfig.
        /// </summary>
        public override void Save(bool commit)
        {
            if (commit == false && IsCreateUser == true)
            {
                IsCreateUser = false;
                return;
            }
            LobbyConfig.Instance.PlayerName = PlayerName;
            LobbyConfig.Instance.PlayerPassword = PlayerPassword;
            LobbyConfig.Instance.PlayerPasswordConfirm = PlayerPasswordConfirm;
            LobbyConfig.Instance.PlayerColor = PlayerColor;
            LobbyConfig.Instance.PlayerLink = PlayerLink;
        }
        /// <summary>
        /// Starts a client join only when IsJoinEnabled holds, and reports whether it did.
        /// </summary>
        public override bool Commit()
        {
            if (IsJoinEnabled)
            {
                OnJoin(null, null);
                return true;
            }
            return false;
        }
        public override bool IsEdit()
        {
            return false;
        }
        public override bool CanCancel()
        {
            return false;
        }
        public override bool Cancel()
        {
            return true;
        }

        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateProperty();
        }
        /// <summary>
        /// Being async void, errors cannot reach the caller, so they are logged and shown through
        /// MainWindow.OnError here. Save runs first so GameInfo.Update and the later PlayerColor
        /// read see the current input.
        /// </summary>
        protected virtual async void OnConnect(LobbyCS.ConnectionType connection)
        {
            try
            {
                Save(true);

                Cancel();

                await GameInfo.Instance.Update(LobbyConfig.Instance);

                await TaskUtil.Wait(10);

                // A LobbyServer is created only when hosting; a client is created for both
                // connection types.
                LobbyCS.Init((connection == LobbyCS.ConnectionType.Host) ? (CreateLobbyServer()) : null, CreateLobbyClient(), MainWindow.Instance.UPnPInstance);
                LobbyCS.Instance.OnError += new LobbyCS.ErrorCallback(MainWindow.Instance.OnError);
                LobbyCS.Instance.OnInformation += new LobbyCS.InformationCallback(MainWindow.Instance.OnInformation);
                LobbyCS.Instance.Connection = connection;
                LobbyCS.Instance.IsLan = GetConnectMethod() == "Lan";
                LobbyCS.Instance.AppName = AppName;
                LobbyCS.Instance.AppVersion = LobbyCS.Instance.AppVersion;
                LobbyCS.Instance.RoomName = GameInfo.Instance.GlobalRoom;
                LobbyCS.Instance.HttpAccessor = MainWindow.Instance.Http;
                LobbyCS.Instance.LobbyHost = HostName;
                LobbyCS.Instance.LobbyPort = LobbyServer.LobbyPort;
                LobbyCS.Instance.PlayerName = PlayerName;
                // The password is sent only when the page requires one; otherwise an empty string
                // goes to the lobby.
                LobbyCS.Instance.PlayerPassword = (RequirePassword() == true) ? (PlayerPassword) : ("");
                LobbyCS.Instance.PlayerColor = LobbyConfig.Instance.PlayerColor;
                LobbyCS.Instance.PlayerStatus = "";
                LobbyCS.Instance.PlayerLink = PlayerLink;
                LobbyCS.Instance.PlayerInfo = GameInfo.Instance.PlayerInfo;
                LobbyCS.Instance.HostName = CreateHostName();
                // Only hosting through the "Internet" method asks the lobby to create the app.
                LobbyCS.Instance.CreateApp = (connection == LobbyCS.ConnectionType.Host) && (GetConnectMethod() == "Internet");
                LobbyCS.Instance.CreateUser = IsCreateUser;
                // When a join command names this player (compared ignoring case), the link it
                // carries is stored in LobbyConfig; the callback always returns true.
                LobbyCS.Instance.ClientInstance.AddCallback("join", (LobbyCommand command) =>
                {
                    var comm = (command as LobbyCommandJoin);
                    if (comm.MemberName.Equals(PlayerName, StringComparison.OrdinalIgnoreCase))
                    {
                        LobbyConfig.Instance.PlayerLink = comm.Link;
                    }
                    return true;
                });
        
                _parent.NavigateTo("Chat", false);
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("PageConnect: OnConnect error[" + e.Message + "]", LogWriter.LogLevel.Error);
                MainWindow.Instance.OnError(e.Message);
            }
        }
        protected virtual void OnJoin(object sender, RoutedEventArgs e)
        {
            OnConnect(LobbyCS.ConnectionType.Connect);
        }
        /// <summary>
        /// Choosing host cancels, creates fresh app and host names, and connects as host right
        /// away. Choosing client only cancels, and the connection waits for OnJoin. After an Init
        /// restore as host, _noinit is true, both branches are skipped once, and the flag goes back
        /// to false.
        /// </summary>
        protected void OnHostClientChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GetSelected() == null)
            {
                UpdateProperty();
                return;
            }
            if (GetSelected().Host == true)
            {
                if (_noinit == false)
                {
                    Cancel();
                    AppName = CreateAppName();
                    HostName = CreateHostName();
                    OnConnect(LobbyCS.ConnectionType.Host);
                }
            }
            else
            {
                if (_noinit == false)
                {
                    Cancel();
                }
            }
            _noinit = false;
            UpdateProperty();
        }
        protected void OnPlayerColor(object sender, MouseButtonEventArgs e)
        {
            using (ColorPicker picker = new ColorPicker())
            {
                picker.Selected = PlayerColor;
                if (picker.Show(Application.Current.MainWindow) == true)
                {
                    PlayerColor = picker.Selected;
                }
            }
        }
        /// <summary>
        /// Dispatched to the UI thread so it can be called from any thread; it asks bindings to
        /// re-read IsJoinEnabled and IsClientVisible.
        /// </summary>
        protected void UpdateProperty()
        {
            UIDispatcher.UIDispatch(() =>
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsJoinEnabled"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsClientVisible"));
                }
            });
        }
        public void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            LobbyConfig.Instance.SizeManager.SplitterUpdate(GetRoot());
        }
    }
}
