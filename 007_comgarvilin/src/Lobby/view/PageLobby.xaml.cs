using System;

using Xamarin.Forms.Xaml;

using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// The game's lobby on the central server, where registered players chat and host or join
	/// battles by hand. A new player is registered when joining.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageLobby : PageConnect
	{
		protected override string GetConnectMethod()
		{
			return "Lobby";
		}

		public PageLobby()
		{
			InitializeComponent();
			BindingContext = this;
			AppName = GameInfo.Instance.AppName;
		}
		protected override string CreateAppName()
		{
			return GameInfo.Instance.AppName;
		}
		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}
		public override bool RequirePassword()
		{
			return true;
		}
		/// <summary>
		/// Joins the lobby without a host or guest role.
		/// </summary>
		public override void OnCommit(object parameter)
		{
			if (IsJoinEnabled)
			{
				OnConnect(LobbyCS.ConnectionType.NoConnect);
			}
		}
		private void OnJoinLobby(object sender, EventArgs e)
		{
			OnCommit(null);
		}
		/// <summary>
		/// A name and password are needed; a new player types the password twice.
		/// </summary>
		protected override bool InputCheck()
		{
			if (string.IsNullOrEmpty(PlayerName))
			{
				Error = ResourceManager.Instance.GetString("ErrorPlayerName");
				return false;
			}
			if (string.IsNullOrEmpty(PlayerPassword))
			{
				Error = ResourceManager.Instance.GetString("ErrorPlayerPassword");
				return false;
			}
			if (IsCreateUser && PlayerPasswordConfirm != PlayerPassword)
			{
				Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordMatch");
				return false;
			}
			Error = null;
			return true;
		}
	}
}
