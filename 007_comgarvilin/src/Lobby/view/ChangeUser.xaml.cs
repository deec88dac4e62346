using System;
using System.ComponentModel;

using Xamarin.Forms.Xaml;

using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;

using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// Changes the player as the lobby shows it: name, colour and, in the lobby, the password.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangeUser : Popup, INotifyPropertyChanged
	{
		public delegate void CompleteCallback();

		/// <summary>
		/// Called after the change is sent and the popup closed.
		/// </summary>
		public CompleteCallback OnComplete;

		private string _playerName = "";
		private string _playerPassword = "";
		private string _playerPasswordConfirm = "";
		private Color _playerColor;
		private bool _isLobby;
		private bool _isChangePassword;
		private string _error;

		public ChangeUser()
		{
			InitializeComponent();
			BindingContext = this;
		}

		public LobbyCS Client { get; set; }

		public string PlayerName
		{
			get { return _playerName; }
			set { _playerName = value; OnPropertyChanged(nameof(PlayerName)); UpdateProperty(); }
		}
		public Color PlayerColor
		{
			get { return _playerColor; }
			set { _playerColor = value; OnPropertyChanged(nameof(PlayerColor)); }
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
		/// <summary>
		/// Only in the lobby does the player have a password to change.
		/// </summary>
		public bool IsLobby
		{
			get { return _isLobby; }
			set { _isLobby = value; OnPropertyChanged(nameof(IsLobby)); }
		}
		public bool IsChangePassword
		{
			get { return IsLobby && _isChangePassword; }
			set { _isChangePassword = value; OnPropertyChanged(nameof(IsChangePassword)); UpdateProperty(); }
		}
		public string Error
		{
			get { return _error; }
			set { _error = value; OnPropertyChanged(nameof(Error)); }
		}

		public void Init()
		{
			IsChangePassword = false;
			UpdateProperty();
		}

		/// <summary>
		/// Sets Error to the first thing missing: name, password, its repeat, or their match.
		/// </summary>
		public bool IsExecuteEnabled
		{
			get
			{
				if (string.IsNullOrEmpty(PlayerName))
				{
					Error = ResourceManager.Instance.GetString("ErrorPlayerName");
					return false;
				}
				if (IsChangePassword)
				{
					if (string.IsNullOrEmpty(PlayerPassword))
					{
						Error = ResourceManager.Instance.GetString("ErrorPlayerPassword");
						return false;
					}
					if (string.IsNullOrEmpty(PlayerPasswordConfirm))
					{
						Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordConfirm");
						return false;
					}
					if (PlayerPasswordConfirm != PlayerPassword)
					{
						Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordMatch");
						return false;
					}
				}
				Error = "";
				return true;
			}
		}

		protected void UpdateProperty()
		{
			UIDispatcher.UIDispatch(() => OnPropertyChanged(nameof(IsExecuteEnabled)));
		}

		private async void OnExecute(object sender, EventArgs e)
		{
			if (!IsExecuteEnabled)
			{
				return;
			}
			// The lobby knows the player by the name it joined with until the change arrives.
			string oldName = Client?.ClientInstance?.LocalMember?.Name ?? LobbyConfig.Instance.PlayerName;
			LobbyConfig.Instance.PlayerName = PlayerName;
			LobbyConfig.Instance.PlayerColor = PlayerColor;
			if (IsChangePassword)
			{
				LobbyConfig.Instance.PlayerPassword = PlayerPassword;
				LobbyConfig.Instance.PlayerPasswordConfirm = PlayerPasswordConfirm;
			}
			// GameInfo first, since the change carries its version and player information.
			await GameInfo.Instance.Update(LobbyConfig.Instance);
			if (Client?.ClientInstance != null)
			{
				Client.PlayerName = PlayerName;
				Client.ClientInstance.Change(GameInfo.Instance.Version.ToString(), oldName, PlayerName, LobbyConfig.Instance.PlayerPassword,
					PlayerColor, Client.ClientInstance.LocalMember?.Status ?? "", GameInfo.Instance.PlayerInfo, LobbyConfig.Instance.PlayerLink);
			}
			if (IsOpen)
			{
				IsOpen = false;
			}
			OnComplete?.Invoke();
		}

		private void OnCancel(object sender, EventArgs e)
		{
			IsOpen = false;
		}

		/// <summary>
		/// Enter acts as the OK button and Escape as cancel; returns whether the key was taken.
		/// </summary>
		public bool OnKey(int key)
		{
			switch (key)
			{
				case Common.IO.KeyCode.Enter:
					OnExecute(null, null);
					return true;
				case Common.IO.KeyCode.Escape:
					OnCancel(null, null);
					return true;
			}
			return false;
		}
	}
}
