using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.garvilin.Common.Net;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.view;

using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.Lobby.game
{
	/// <summary>
	/// This game as the lobby sees it: its names, port, player and background, and the start of a
	/// battle the lobby arranges, on the game's own rule page.
	/// </summary>
	public class GameInfoWeatherTyping : GameInfo
	{
		public override string AppName => WeatherTypingApplication.AppName;
		public override int Version => ApplicationVersion.Instance.GetVersion();
		public override string GlobalRoom => WeatherTypingApplication.GlobalRoom;
		/// <summary>
		/// The program the battle runs in, which the firewall lets in: this one.
		/// </summary>
		public override string FileName => Path.GetFileName(Assembly.GetEntryAssembly()?.Location ?? "");
		public override int Port => P2PClient.ServerPort;

		public override string PlayerName
		{
			get { return WeatherTypingConfig.Instance.PlayerName; }
			set { WeatherTypingConfig.Instance.PlayerName = value; }
		}
		public override Color PlayerColor
		{
			get { return WeatherTypingConfig.Instance.PlayerColor; }
			set { WeatherTypingConfig.Instance.PlayerColor = value; }
		}
		public override string PlayerID => WeatherTypingConfig.Instance.PlayerID;
		/// <summary>
		/// What the lobby shows beside the name: the input method the player types with.
		/// </summary>
		public override string PlayerInfo => WeatherTypingConfig.Instance.UserInputMethod?.Name ?? "";

		public override Color BackgroundColor => WeatherTypingConfig.Instance.BackgroundColor;
		public override Aspect BackgroundAspect => WeatherTypingConfig.Instance.IsBackgroundAspect ? Aspect.AspectFill : Aspect.Fill;
		public override bool IsBackgroundImage => WeatherTypingConfig.Instance.IsBackgroundImage;
		public override ImageSource BackgroundImage => WeatherTypingConfig.Instance.BackgroundImage == null ? null : ImageSource.FromFile(WeatherTypingConfig.Instance.BackgroundImage.PathName);
		public override LayoutOptions BackgroundLayout => WeatherTypingConfig.Instance.IsBackgroundCenter ? LayoutOptions.Center : LayoutOptions.Fill;
		public override double BackgroundOpacity => WeatherTypingConfig.Instance.BackgroundOpacity;

		/// <summary>
		/// Takes the lobby's name and colour as the game's player.
		/// </summary>
		public override async Task Update(Config config)
		{
			LobbyConfig lobby = config as LobbyConfig;
			if (lobby != null)
			{
				if (!string.IsNullOrEmpty(lobby.PlayerName))
				{
					PlayerName = lobby.PlayerName;
				}
				if (lobby.PlayerColor != null)
				{
					PlayerColor = lobby.PlayerColor;
				}
			}
			await Task.FromResult(0);
		}

		public override void UpdateBinding()
		{
			WeatherTypingConfig.Instance.InitBackground(false);
		}

		public override async Task WriteConfig()
		{
			await WeatherTypingConfig.Instance.WriteConfig();
		}

		public override void Host(bool isServer, string serverAddress, bool isGallery)
		{
			UIDispatcher.UIDispatch(() => Start(WeatherTypingApplication.GameMode.BattleHost, isServer, serverAddress, null, isGallery));
		}

		public override void Connect(string serverAddress, string host, bool isGallery)
		{
			UIDispatcher.UIDispatch(() => Start(WeatherTypingApplication.GameMode.BattleClient, false, serverAddress, host, isGallery));
		}

		/// <summary>
		/// Ends the battle the lobby started, when the lobby can no longer hold it.
		/// </summary>
		public override void Disconnect()
		{
			UIDispatcher.UIDispatch(async () =>
			{
				WeatherTypingApplication app = WeatherTypingApplication.Instance;
				if (app.WTClient == null)
				{
					return;
				}
				app.RemoveAllPlayers();
				await app.EndP2P(app.WTClient);
				app.DestroyP2P(app.WTClient);
				app.SetGameMode(WeatherTypingApplication.GameMode.None);
			});
		}

		public override void Single()
		{
			UIDispatcher.UIDispatch(() => Start(WeatherTypingApplication.GameMode.Single, false, "localhost", null, false));
		}

		/// <summary>
		/// A game of the mode on its rule page: the P2P link (with the server when hosting) to the
		/// host, this player when host is null.
		/// </summary>
		public static void Start(WeatherTypingApplication.GameMode mode, bool server, string serverAddress, string host, bool isGallery)
		{
			WeatherTypingApplication app = WeatherTypingApplication.Instance;
			app.SetGameMode(mode);
			app.IsGallery = isGallery;
			app.InitP2P(server);
			app.StartP2P(serverAddress, host ?? app.WTClient.PlayerID);
			app.NavigateNext(PageEditRule.Instance());
		}
	}
}
