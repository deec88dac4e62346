using System;
using System.Text;

using Xamarin.Forms.Xaml;

using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// A lobby of its own on the central server: the host registers it under a new game key, and
	/// others join it with that key.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageInternet : PageConnect
	{
		/// <summary>
		/// Made once and kept for the rest of the process.
		/// </summary>
		private static string _appNameStatic = null;
		private Random _random = new Random();

		protected override string GetConnectMethod()
		{
			return "Internet";
		}

		public PageInternet()
		{
			InitializeComponent();
			Create();
			BindingContext = this;
			AppName = LobbyConfig.Instance.GameKey;
		}
		/// <summary>
		/// A key of GameKeyMax digits; leading zeros are kept.
		/// </summary>
		protected override string CreateAppName()
		{
			if (_appNameStatic == null)
			{
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < LobbyConfig.Instance.GameKeyMax; i++)
				{
					builder.Append((char)('0' + _random.Next(10)));
				}
				_appNameStatic = builder.ToString();
			}
			return _appNameStatic;
		}
		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}
		public override void Save(bool commit = false)
		{
			base.Save(commit);
			if (Selected != null && !Selected.Host)
			{
				LobbyConfig.Instance.GameKey = AppName;
			}
		}
		/// <summary>
		/// A name is needed, and a game key to join.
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
			if (!Selected.Host && string.IsNullOrEmpty(AppName))
			{
				Error = ResourceManager.Instance.GetString("ErrorGameKey");
				return false;
			}
			Error = null;
			return true;
		}
	}
}
