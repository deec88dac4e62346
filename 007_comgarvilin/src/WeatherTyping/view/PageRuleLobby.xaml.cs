/*
 * Sets up the shared connection page for an online lobby account. A password is always required,
 * and creating a new account also needs a matching confirmation. No host list is used: GetSelected
 * returns null, SetSelected ignores its argument, CreateHostName returns null and the port is 0,
 * while a UPnP helper is supplied. The two password boxes back the password properties directly.
 * Handlers switch IsCreateUser, and joining connects with the TCP lobby connection type.
 */
using System;
using System.Text;
using System.Windows.Controls;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;

namespace com.garvilin.WeatherTyping.view
{
	/// <summary>
	/// PageRuleLobbyに対するインタラクション ロジック
	/// </summary>
	public partial class PageRuleLobby : PageRuleConnect
	{
		public string Description
		{
			get
			{
				return ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodLobbyDetail");
			}
			set
			{
			}
		}

		protected override string GetConnectMethod()
		{
			return "Lobby";
		}

		public override string PlayerPassword
		{
			get
			{
				// The value is read from and written to the PasswordBox itself, with no separate
				// field holding it.
				return _password.Password;
			}
			set
			{
				_password.Password = value;
			}
		}

		public override string PlayerPasswordConfirm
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

		public override bool RequirePassword()
		{
			return true;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PageRuleLobby(PageMode parent)
			: base(parent)
		{
			this.InitializeComponent();
			DataContext = this;
			Create();
			// Create runs first here, and AppName takes the value CreateAppName returns.
			AppName = CreateAppName();
		}

		protected override Grid GetRoot()
		{
			return Mode;
		}

		protected override HostClient GetSelected()
		{
			return null;
		}

		protected override void SetSelected(HostClient item)
		{
		}

		protected override string CreateAppName()
		{
			return "WeatherTyping";
		}

		protected override string CreateHostName()
		{
			return null;
		}

		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}

		protected override UPnP CreateUPnP()
		{
			return new UPnP();
		}

		protected override int GetPort()
		{
			return 0;
		}

		protected override bool InputCheck()
		{
			if (PlayerName == String.Empty)
			{
				_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerName");
				return false;
			}
			// Existing and new players alike must enter a password.
			if (PlayerPassword == String.Empty)
			{
				_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPassword");
				return false;
			}
			// The confirmation is checked only for a new account. For example, "abc" against "abd"
			// fails with ErrorPlayerPasswordMatch.
			if (IsCreateUser)
			{
				if (PlayerPasswordConfirm == String.Empty)
				{
					_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPasswordConfirm");
					return false;
				}
				if (PlayerPasswordConfirm != PlayerPassword)
				{
					_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerPasswordMatch");
					return false;
				}
			}
			_parent.Error = null;
			return true;
		}

		private void OnNewPlayer(object sender, System.Windows.RoutedEventArgs e)
		{
			IsCreateUser = true;
		}

		private void OnExistPlayer(object sender, System.Windows.RoutedEventArgs e)
		{
			IsCreateUser = false;
		}

		/// <summary>
		/// PasswordBox.Password is not a bindable dependency property, so each change calls
		/// UpdateProperty from the base instead.
		/// </summary>
		private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			UpdateProperty();
		}

		protected override void OnJoin(object sender, System.Windows.RoutedEventArgs e)
		{
			// This overrides the base join so the lobby connection type is used.
			OnConnect(P2PClient.ConnectionType.TCPLobby);
		}

		public override bool IsEdit()
		{
			if (_nameEdit.IsFocused) return true;
			// Both password boxes and the link field also count as editing, which makes Cancel
			// refuse while any of them has focus.
			if (_password.IsFocused) return true;
			if (_passwordConfirm.IsFocused) return true;
			if (_linkEdit.IsFocused) return true;
			return false;
		}

		public override bool Cancel()
		{
			if (IsEdit()) return false;
			return true;
		}
	}
}
