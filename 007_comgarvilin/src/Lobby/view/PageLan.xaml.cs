using System.Collections.Generic;
using System.Net;

using Xamarin.Forms.Xaml;

using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// A lobby on the local network: the host runs the lobby server on this machine, and others
	/// join it by the host's machine name.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageLan : PageConnect
	{
		protected override string GetConnectMethod()
		{
			return "Lan";
		}

		public PageLan()
		{
			InitializeComponent();
			Create();
			BindingContext = this;
			// A LAN lobby has the game's own name, so joiners need not type it.
			AppName = GameInfo.Instance.AppName;
			HostName = LobbyConfig.Instance.HostName;
		}
		protected override string CreateAppName()
		{
			return GameInfo.Instance.AppName;
		}
		/// <summary>
		/// The host is known by its machine name, which joiners type in.
		/// </summary>
		protected override string CreateHostName()
		{
			return Dns.GetHostName();
		}
		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}
		/// <summary>
		/// Serves this game alone, in its global room, without a welcome message.
		/// </summary>
		protected override LobbyServer CreateLobbyServer()
		{
			return new LobbyServer(new List<LobbyApp>() { new LobbyApp(GameInfo.Instance.AppName, true, GameInfo.Instance.GlobalRoom, new Dictionary<string, string>()) });
		}
		/// <summary>
		/// A name is needed, and a host name to join.
		/// </summary>
		protected override bool InputCheck()
		{
			if (string.IsNullOrEmpty(PlayerName))
			{
				Error = ResourceManager.Instance.GetString("ErrorPlayerName");
				return false;
			}
			if (Selected == null)
			{
				Error = null;
				return false;
			}
			if (!Selected.Host && string.IsNullOrEmpty(HostName))
			{
				Error = ResourceManager.Instance.GetString("ErrorHostName");
				return false;
			}
			Error = null;
			return true;
		}
	}
}
