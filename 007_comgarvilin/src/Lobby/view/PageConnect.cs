using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

using Xamarin.Forms;

using com.garvilin.Common.Log;
using com.garvilin.Common.UI;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;

using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// Base of the connection pages PageMain shows: the player, the choice to host or join, and
	/// the start of the lobby, after which the chat page takes over. Subclasses supply the method
	/// name and the lobby objects through the virtual hooks, whose defaults return empty strings,
	/// null or false.
	/// </summary>
	public class PageConnect : ContentView
	{
		/// <summary>
		/// One entry of the host-or-join choice. Host true means this player opens the lobby.
		/// </summary>
		public class HostClient
		{
			public string Label { get; set; }
			public bool Host { get; set; }
			public override string ToString()
			{
				return Label;
			}
		}

		/// <summary>
		/// Init compares this with LobbyConfig.ConnectMethod to find a running lobby of this page.
		/// </summary>
		protected virtual string GetConnectMethod()
		{
			return "";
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
		protected virtual bool InputCheck()
		{
			return false;
		}
		public virtual bool RequirePassword()
		{
			return false;
		}

		public PageMain ParentPage { get; set; }

		private string _playerName = "";
		private string _playerPassword = "";
		private string _playerPasswordConfirm = "";
		private string _appName = "";
		private string _hostName = "";
		private string _error;
		private bool _isCreateUser;
		private HostClient _selected;

		public string PlayerName
		{
			get { return _playerName; }
			set { _playerName = value; OnPropertyChanged(nameof(PlayerName)); UpdateProperty(); }
		}
		public string PlayerPassword
		{
			get { return _playerPassword; }
			set { _playerPassword = value; OnPropertyChanged(nameof(PlayerPassword)); UpdateProperty(); }
		}
		public string PlayerPasswordConfirm
		{
			get { return _playerPasswordConfirm; }
			set { _playerPasswordConfirm = value; OnPropertyChanged(nameof(PlayerPasswordConfirm)); UpdateProperty(); }
		}
		public Color PlayerColor { get; set; }
		/// <summary>
		/// The game key (Internet) or the game's name (LAN, lobby).
		/// </summary>
		public string AppName
		{
			get { return _appName; }
			set { _appName = value; OnPropertyChanged(nameof(AppName)); UpdateProperty(); }
		}
		/// <summary>
		/// The host to join on the LAN; this machine's name when hosting.
		/// </summary>
		public string HostName
		{
			get { return _hostName; }
			set { _hostName = value; OnPropertyChanged(nameof(HostName)); UpdateProperty(); }
		}
		public string Error
		{
			get { return _error; }
			set { _error = value; OnPropertyChanged(nameof(Error)); }
		}
		/// <summary>
		/// A new player: entering the mode blanks name and passwords, leaving it reloads them.
		/// </summary>
		public bool IsCreateUser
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
				OnPropertyChanged(nameof(IsCreateUser));
			}
		}
		public ObservableCollection<HostClient> HostClients { get; set; }

		/// <summary>
		/// Choosing host opens the lobby at once; choosing join waits for the host or key.
		/// </summary>
		public HostClient Selected
		{
			get { return _selected; }
			set
			{
				// The picker gives its choice back; only a change connects.
				if (_selected == value)
				{
					return;
				}
				_selected = value;
				OnPropertyChanged(nameof(Selected));
				OnHostClientChanged();
			}
		}

		/// <summary>
		/// False while another page is current, so a commit on a hidden page starts nothing.
		/// </summary>
		public bool IsJoinEnabled
		{
			get { return ParentPage?.Current?.Page == this && InputCheck(); }
		}
		/// <summary>
		/// The join inputs show only when the join entry is chosen.
		/// </summary>
		public bool IsClientVisible
		{
			get { return Selected != null && !Selected.Host; }
		}

		/// <summary>
		/// Set while Init reattaches to a running lobby, so its selection starts no second one.
		/// </summary>
		private bool _noinit;

		/// <summary>
		/// Index 0 is the host entry and index 1 the join entry; Init relies on this order.
		/// </summary>
		protected void Create()
		{
			HostClients = new ObservableCollection<HostClient>()
			{
				new HostClient() { Host = true, Label = ResourceManager.Instance.GetString("ConnectServerClientNo") },
				new HostClient() { Host = false, Label = ResourceManager.Instance.GetString("ConnectServerClientYes") },
			};
		}

		/// <summary>
		/// With a lobby of this page running, shows its choice and goes to its chat; else starts
		/// with nothing chosen.
		/// </summary>
		public virtual void Init()
		{
			PlayerName = LobbyConfig.Instance.PlayerName;
			PlayerPassword = LobbyConfig.Instance.PlayerPassword;
			PlayerPasswordConfirm = LobbyConfig.Instance.PlayerPasswordConfirm;
			PlayerColor = LobbyConfig.Instance.PlayerColor;
			// PageMain stores the name of the page it shows only after Init, so the stored name is the
			// page whose lobby runs.
			if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null && ParentPage != null
				&& ParentPage.ConnectMethods.Any(x => x.Page == this && x.Name == LobbyConfig.Instance.ConnectMethod))
			{
				_noinit = true;
				if (HostClients != null)
				{
					Selected = HostClients[LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Host ? 0 : 1];
				}
				_noinit = false;
				AppName = LobbyCS.Instance.AppName;
				LobbyCS.Navigator.NavigateNext(PageChat.Instance());
			}
			else
			{
				_noinit = true;
				Selected = null;
				_noinit = false;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Keeps the inputs in the config; a new player's only when committed (the connection).
		/// </summary>
		public virtual void Save(bool commit = false)
		{
			if (IsCreateUser && !commit)
			{
				return;
			}
			LobbyConfig.Instance.PlayerName = PlayerName;
			LobbyConfig.Instance.PlayerPassword = PlayerPassword;
			LobbyConfig.Instance.PlayerPasswordConfirm = PlayerPasswordConfirm;
			LobbyConfig.Instance.PlayerColor = PlayerColor;
		}

		public virtual void OnShow()
		{
			UpdateProperty();
		}

		public virtual void OnHide()
		{
		}

		/// <summary>
		/// OK on PageMain: joins when the inputs allow.
		/// </summary>
		public virtual void OnCommit(object parameter)
		{
			if (IsJoinEnabled)
			{
				OnJoin(null, null);
			}
		}

		protected void OnJoin(object sender, EventArgs e)
		{
			OnConnect(LobbyCS.ConnectionType.Guest);
		}

		protected void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateProperty();
		}

		/// <summary>
		/// Makes the lobby of this page (a server only when hosting) and goes to the chat, which
		/// starts it. Failures are shown, since nothing waits for this.
		/// </summary>
		protected async void OnConnect(LobbyCS.ConnectionType connection)
		{
			try
			{
				// Saved first, so GameInfo.Update reads the current name and colour.
				Save(true);
				await GameInfo.Instance.Update(LobbyConfig.Instance);

				LobbyCS.Init((connection == LobbyCS.ConnectionType.Host) ? CreateLobbyServer() : null, CreateLobbyClient(), Utility.Instance.UPnPInstance);
				LobbyCS.Instance.OnError += Utility.Instance.ShowError;
				LobbyCS.Instance.OnInformation += Utility.Instance.ShowInformation;
				Utility.Instance.EnableError();
				LobbyCS.Instance.Connection = connection;
				LobbyCS.Instance.IsLan = GetConnectMethod() == "Lan";
				LobbyCS.Instance.AppName = AppName;
				LobbyCS.Instance.AppVersion = GameInfo.Instance.Version;
				LobbyCS.Instance.RoomName = GameInfo.Instance.GlobalRoom;
				LobbyCS.Instance.HttpAccessor = Utility.Instance.Http;
				// The LAN host's own lobby is reached on this machine; the others find theirs
				// through the lobby location of the web server (an empty host).
				LobbyCS.Instance.LobbyHost = GetConnectMethod() == "Lan" ? (connection == LobbyCS.ConnectionType.Host ? "localhost" : HostName) : "";
				LobbyCS.Instance.LobbyPort = LobbyServer.LobbyPort;
				LobbyCS.Instance.PlayerName = PlayerName;
				LobbyCS.Instance.PlayerPassword = RequirePassword() ? PlayerPassword : "";
				LobbyCS.Instance.PlayerColor = LobbyConfig.Instance.PlayerColor;
				LobbyCS.Instance.PlayerStatus = "";
				LobbyCS.Instance.PlayerLink = LobbyConfig.Instance.PlayerLink;
				LobbyCS.Instance.PlayerInfo = GameInfo.Instance.PlayerInfo;
				LobbyCS.Instance.LocalName = CreateHostName();
				LobbyCS.Instance.CanHost = true;
				// A new lobby is registered only when hosting over the Internet.
				LobbyCS.Instance.CreateApp = (connection == LobbyCS.ConnectionType.Host) && (GetConnectMethod() == "Internet");
				LobbyCS.Instance.CreateUser = IsCreateUser;
				LobbyConfig.Instance.HostName = GetConnectMethod() == "Lan" && connection != LobbyCS.ConnectionType.Host ? HostName : LobbyConfig.Instance.HostName;

				LobbyCS.Navigator.NavigateNext(PageChat.Instance());
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("PageConnect: OnConnect error[" + e.Message + "]", LogWriter.LogLevel.Error);
				Utility.Instance.ShowError(e.Message);
			}
		}

		private void OnHostClientChanged()
		{
			if (Selected != null && Selected.Host && !_noinit)
			{
				AppName = CreateAppName();
				HostName = CreateHostName();
				OnConnect(LobbyCS.ConnectionType.Host);
			}
			UpdateProperty();
		}

		/// <summary>
		/// IsJoinEnabled and IsClientVisible follow the name, choice and host or key.
		/// </summary>
		protected void UpdateProperty()
		{
			UIDispatcher.UIDispatch(() =>
			{
				OnPropertyChanged(nameof(IsJoinEnabled));
				OnPropertyChanged(nameof(IsClientVisible));
			});
		}
	}
}
