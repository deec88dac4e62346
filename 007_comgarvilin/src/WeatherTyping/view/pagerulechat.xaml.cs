/*
 * Runs a lobby chat page: it shows chat and system messages, sends the player's comments, lists
 * the members of the current room, and lets the player host, connect to a selected host, or start
 * at once. Init either reuses a client already connected to the lobby, only pushing the current
 * profile, or registers the "send"/"system" callbacks and calls ConnectToLobby, which registers
 * the other command callbacks and awaits StartLobby. The lobby callbacks either raise
 * PropertyChanged so the bound enable flags and member list are re-read, or append text through
 * AddString, which works on the UI thread and can also write to a daily log file. The Client
 * property is shared by the callbacks, the page overrides and the two disconnect handlers, which
 * take it under lock(this).
 */
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Primitive = com.garvilin.Common.Primitive;

namespace com.garvilin.WeatherTyping.view
{
	/// <summary>
	/// PageRuleChat.xaml の相互作用ロジック
	/// </summary>
	public partial class PageRuleChat : PageRuleDetail
	{
		/// <summary>
		/// Raised by the setters and by the lobby callbacks with property names given as strings,
		/// so renaming a bound property means updating those strings too.
		/// </summary>
		public override event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Set in Init and ConnectToLobby, and cleared by DisconnectP2PCallback and by the
		/// "joinroom" callback; most members null-check it before use.
		/// </summary>
		public P2PClient Client { get; set; }
		
		protected string _comment = null;
		public string Comment
		{
			get { return _comment; }
			set
			{
				_comment = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Comment"));
				}
			}
		}
		protected Brush _playerColor = null;
		public Brush PlayerColor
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
		/// Resolves the room named by WTClient.RoomName and returns its MembersUI, or null when the
		/// client, its instance or the room is missing; the "joinroom" callback raises a change for
		/// this name so the list binds again.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<LobbyMember> Members
		{
			get
			{
				if (WeatherTypingApplication.Instance.WTClient == null)
				{
					return null;
				}
				if (WeatherTypingApplication.Instance.WTClient.ClientInstance == null)
				{
					return null;
				}
				LobbyRoom room = WeatherTypingApplication.Instance.WTClient.ClientInstance.GetRoom(WeatherTypingApplication.Instance.WTClient.RoomName);
				if (room == null)
				{
					return null;
				}
				return room.MembersUI;
			}
		}
		/// <summary>
		/// True only when Client exists and its connection type is Lobby; ConnectToLobby raises a
		/// change for it once, before starting the lobby.
		/// </summary>
		public bool IsLobby
		{
			get
			{
				if (Client == null)
				{
					return false;
				}
				return Client.Connection == P2PClient.ConnectionType.Lobby;
			}
		}

		private System.Windows.Shell.TaskbarItemInfo _taskbar = new System.Windows.Shell.TaskbarItemInfo();

		private PageMode _parent = null;
		/// <summary>
		/// True only while ConnectToLobby awaits StartLobby; Cancel refuses to act during that
		/// time.
		/// </summary>
		private bool _inStart = false;

		public PageRuleChat(PageMode parent)
		{
			_parent = parent;

			InitializeComponent();
			// Bindings in the page resolve against this object's own properties, such as Comment,
			// PlayerColor, Members and the enable flags.
			this.DataContext = this;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Init()
		{
			WeatherTypingConfig.Instance.SizeManager.SplitterInit(Mode);
			// The brush is always built with alpha 255 from the configured RGB, so the displayed
			// player colour is fully opaque.
			PlayerColor = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = WeatherTypingConfig.Instance.PlayerColor.R, G = WeatherTypingConfig.Instance.PlayerColor.G, B = WeatherTypingConfig.Instance.PlayerColor.B });

			// On this path no callbacks are registered and ConnectToLobby is not called; the
			// existing client only receives the current version and profile through Change.
			if (WeatherTypingApplication.Instance.WTClient.IsConnectLobby)
			{
				Client = WeatherTypingApplication.Instance.WTClient;
				Client.ClientInstance.Change(
					WeatherTypingApplication.Instance.GetVersion().GetVersion().ToString(),
					WeatherTypingConfig.Instance.PlayerName,
					WeatherTypingConfig.Instance.PlayerName,
					WeatherTypingConfig.Instance.PlayerPassword,
					WeatherTypingConfig.Instance.PlayerColor,
					"",
					WeatherTypingConfig.Instance.PlayerInfo,
					WeatherTypingConfig.Instance.PlayerLink);
			}
			else
			{
				// Without a client instance there is nothing to connect through, so the client is
				// destroyed and the page navigates back before any callback is added.
				if (WeatherTypingApplication.Instance.WTClient.ClientInstance == null)
				{
					WeatherTypingApplication.Instance.DestroyClient(WeatherTypingApplication.Instance.WTClient);
					_parent.NavigateBack();
					return;
				}

				// Every inline already in the text area gets its foreground opacity set to 0.2,
				// while paragraphs added later by AddString use new full-alpha brushes.
				foreach (Block b in _text.Blocks)
				{
					if (b is Paragraph)
					{
						foreach (Inline i in (b as Paragraph).Inlines)
						{
							i.Foreground.Opacity = 0.2;
						}
					}
				}
				// The "send" and "system" handlers are added before ConnectToLobby starts the
				// lobby; every handler here returns true.
				WeatherTypingApplication.Instance.WTClient.ClientInstance.AddCallback(
					"send",
					delegate(LobbyCommand command)
					{
						AddComment(command);
						return true;
					});
				WeatherTypingApplication.Instance.WTClient.ClientInstance.AddCallback(
					"system",
					delegate(LobbyCommand command)
					{
						AddSystem(command);
						return true;
					});
				
				// ConnectToLobby is async void, so Init returns before the lobby start finishes,
				// and exceptions from it are handled inside it.
				ConnectToLobby();
			}
		}

		/// <summary>
		/// テキスト編集中か確認する
		/// </summary>
		/// <returns></returns>
		public override bool IsEdit()
		{
			// True while the comment box has focus or the profile popup is editing; Cancel returns
			// false in that state.
			if (_commentBox.IsFocused)
			{
				return true;
			}
			if (_popup.IsEdit())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// キャンセル
		/// </summary>
		/// <returns></returns>
		public override bool Cancel()
		{
			// The checks run in a fixed order (starting, editing, open popup, started game,
			// hosting or connected in the lobby, otherwise destroy). It returns true only when
			// there is no client, no instance or no own member entry; every step that tears
			// something down returns false. Example: self.Host is true and the connection is
			// Lobby, so the P2P server and client are ended, Cancel is called, and false is
			// returned.
			if (_inStart)
			{
				return false;
			}

			if (IsEdit())
			{
				return false;
			}
			if (_popup.IsOpen)
			{
				_popup.IsOpen = false;
				return false;
			}

			if (Client == null || Client.ClientInstance == null)
			{
				return true;
			}
			LobbyMember self = Client.ClientInstance.GetMember(Client.PlayerName);
			if (self == null)
			{
				return true;
			}
			// While a game is started, only the P2P client is ended; the lobby connection stays.
			if (self.Start)
			{
				Client.EndP2PClient();
				return false;
			}
			if (self.Host || self.Connect)
			{
				if (Client.Connection == P2PClient.ConnectionType.Lobby)
				{
					Client.EndP2PServer();
					Client.EndP2PClient();
					Client.Cancel();
					return false;
				}
			}
			WeatherTypingApplication.Instance.DestroyClient(Client);
			return false;
		}

		/// <summary>
		/// チェック
		/// </summary>
		/// <returns></returns>
		public override bool Check()
		{
			// True only when the player's own member is hosting or connected and has not started,
			// so Commit advances only in that waiting state.
			return IsWaitGame();
		}

		/// <summary>
		/// 次へ
		/// </summary>
		/// <returns></returns>
		public override bool Commit()
		{
			// While the comment box has focus, Commit sends the comment and returns false instead
			// of advancing.
			if (_commentBox.IsFocused)
			{
				OnSay(null, null);
				return false;
			}

			if (!Check())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Nothing is saved from this page.
		/// </summary>
		public override void Save(bool commit)
		{
		}

		/// <summary>
		/// ロビーに接続
		/// </summary>
		private async void ConnectToLobby()
		{
			Client = WeatherTypingApplication.Instance.WTClient;
			// Both disconnect handlers are added with +=; each handler removes itself when it
			// runs.
			Client.OnReceive = WeatherTypingApplication.Instance.OnReceive;

			Client.OnDisconnectLobby += DisconnectLobbyCallback;
			Client.OnDisconnectP2P += DisconnectP2PCallback;

			Client.ClientInstance.AddCallback(
				"join",
				delegate(LobbyCommand command)
				{
					// Only the local player's own join is reported, compared case-insensitively. A
					// Server connection gives the LAN message with LobbyHost or the Internet
					// message with AppName, P2P gives the client-start message, and any other type
					// adds nothing.
					if ((command as LobbyCommandJoin).MemberName.Equals(Client.PlayerName, StringComparison.OrdinalIgnoreCase))
					{
						if (Client.Connection == P2PClient.ConnectionType.Server)
						{
							AddSystem(new LobbyCommandSystem { Message = Client.IsLan ? String.Format(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectServerLan"), Client.LobbyHost) : String.Format(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectServerInternet"), Client.AppName) });
						}
						else if (Client.Connection == P2PClient.ConnectionType.P2P)
						{
							AddSystem(new LobbyCommandSystem { Message = string.Format(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectClientStart")) });
						}
					}
					return true;
				});
			Client.ClientInstance.AddCallback(
				"joinroom",
				delegate(LobbyCommand command)
				{
					// When the client or its instance has already been torn down, Client is
					// cleared and no change is raised; otherwise Members is re-read.
					if (Client == null || Client.ClientInstance == null)
					{
						Client = null;
						return true;
					}

					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("Members"));
					}
					return true;
				});
			Client.ClientInstance.AddCallback(
				"host",
				delegate(LobbyCommand command)
				{
					var com = command as LobbyCommandHost;

					// The host, connect, gamestart, gameover and cancel callbacks all raise the
					// same three enable flags, because those flags depend on the members' Host,
					// Start and Connect state.
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsShutupEnabled"));
					}
					// Only when the local player is the one who became host, a message is built
					// from the host label and the shutup link text.
					if (com.MemberName.Equals(Client.PlayerName, StringComparison.OrdinalIgnoreCase))
					{
						AddSystem(new LobbyCommandSystem { Message = string.Format(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectServerStart"), ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayHost"), ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ShutupLink")) });
					}
					return true;
				});
			Client.ClientInstance.AddCallback(
				"connect",
				delegate(LobbyCommand command)
				{
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsShutupEnabled"));
					}
					return true;
				});
			Client.ClientInstance.AddCallback(
				"gamestart",
				delegate(LobbyCommand command)
				{
					var com = command as LobbyCommandGameStart;

					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsShutupEnabled"));
					}

					// The page enters the game automatically when the member that started is the
					// one the local member is connected to. On the UI thread it first backs out of
					// PageRuleEditRule if that page is current, then issues AutoStart.
					if (Client.ClientInstance.LocalMember.ConnectTo != null && Client.ClientInstance.LocalMember.ConnectTo.Name.Equals(com.MemberName, StringComparison.OrdinalIgnoreCase))
					{
						LogWriter.Instance.Out("Auto Enter", LogWriter.LogLevel.Notice);
						UIDispatcher.UIDispatch(delegate
						{
							if (_parent.Current is PageRuleEditRule)
							{
								_parent.OnCommand(PageMode.Command.Back);
							}
							_parent.OnCommand(PageMode.Command.AutoStart);
						});
					}

					return true;
				});
			Client.ClientInstance.AddCallback(
				"gameover",
				delegate(LobbyCommand command)
				{
					var com = command as LobbyCommandGameOver;

					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsShutupEnabled"));
					}

					// In lobby mode, when the game-over is the local member's own and the member
					// it connected to is no longer in the room, the P2P server and client are
					// ended and the client is cancelled, the same teardown as Cancel's lobby
					// branch.
					if (IsLobby &&
						com.MemberName.Equals(Client.ClientInstance.LocalMember.Name, StringComparison.OrdinalIgnoreCase) &&
						Client.ClientInstance.LocalMember.ConnectTo != null &&
						Client.ClientInstance.GetMember(Client.ClientInstance.LocalMember.ConnectTo.Name) == null)
					{
						LogWriter.Instance.Out("Host Ended", LogWriter.LogLevel.Notice);
						UIDispatcher.UIDispatch(delegate
						{
							Client.EndP2PServer();
							Client.EndP2PClient();
							Client.Cancel();
						});
					}

					return true;
				});
			Client.ClientInstance.AddCallback(
				"change",
				delegate(LobbyCommand command)
				{
					UIDispatcher.UIDispatch(delegate
					{
						// The colour is read again from the configuration, not from the command,
						// and the brush is replaced on the UI thread.
						PlayerColor = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = WeatherTypingConfig.Instance.PlayerColor.R, G = WeatherTypingConfig.Instance.PlayerColor.G, B = WeatherTypingConfig.Instance.PlayerColor.B });
					});
					return true;
				});
			Client.ClientInstance.AddCallback(
				"cancel",
				delegate(LobbyCommand command)
				{
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
						PropertyChanged(this, new PropertyChangedEventArgs("IsShutupEnabled"));
					}
					return true;
				});

			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("IsLobby"));
			}

			// _inStart is set inside the try so that finally clears it whether StartLobby
			// completes or throws; on failure the error is reported and DisconnectP2PCallback
			// releases the client on the UI thread.
			try
			{
				_inStart = true;

				await Client.StartLobby();
			}
			catch (Exception ex)
			{
				WeatherTypingApplication.Instance.OnError(ex.Message);
				UIDispatcher.UIDispatch(delegate
				{
					DisconnectP2PCallback();
				});
				return;
			}
			finally
			{
				_inStart = false;
			}
		}

		/// <summary>
		/// ロビーから切断されました
		/// </summary>
		private void DisconnectLobbyCallback()
		{
			// Client is copied under the lock but, unlike in DisconnectP2PCallback, not cleared.
			// The instance is destroyed, the server is shut down and both references are nulled
			// before this handler removes itself.
			P2PClient clientTemp = null;
			lock (this)
			{
				if (Client != null)
				{
					clientTemp = Client;
				}
			}

			if (clientTemp != null)
			{
				if (clientTemp.ClientInstance != null)
				{
					clientTemp.ClientInstance.Destroy();
					clientTemp.ClientInstance = null;
				}
				if (clientTemp.ServerInstance != null)
				{
					clientTemp.ServerInstance.Shutdown();
					clientTemp.ServerInstance = null;
				}

				clientTemp.OnDisconnectLobby -= DisconnectLobbyCallback;

				// The client is destroyed and the page navigates back only when the application's
				// Started flag is false.
				if (!WeatherTypingApplication.Instance.Started) WeatherTypingApplication.Instance.DestroyClient(clientTemp);
			}

			if (!WeatherTypingApplication.Instance.Started)
			{
				UIDispatcher.UIDispatch(delegate
				{
					_parent.NavigateBack();
				});
			}
		}

		/// <summary>
		/// P2Pを切断します
		/// </summary>
		private void DisconnectP2PCallback()
		{
			// Client is read and cleared under the lock, so only the first caller gets a client to
			// destroy; any later call sees null and returns.
			P2PClient clientTemp = null;
			lock (this)
			{
				if (Client == null) return;

				clientTemp = Client;
				Client = null;
			}

			clientTemp.OnDisconnectP2P -= DisconnectP2PCallback;
			WeatherTypingApplication.Instance.DestroyClient(clientTemp);
		}

		/// <summary>
		/// 発言
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSay(object sender, RoutedEventArgs e)
		{
			// A null or empty comment is ignored. The box is cleared only after a send; when there
			// is no client or instance, the text stays.
			if (Comment == null || Comment == string.Empty)
			{
				return;
			}

			if (WeatherTypingApplication.Instance.WTClient != null && WeatherTypingApplication.Instance.WTClient.ClientInstance != null)
			{
				WeatherTypingApplication.Instance.WTClient.ClientInstance.SendMessage(Comment);
				Comment = "";
			}
		}

		/// <summary>
		/// コメントが追加された
		/// </summary>
		/// <param name="command"></param>
		protected bool AddComment(LobbyCommand command)
		{
			LobbyCommandSend com = command as LobbyCommandSend;

			// The colour defaults to black when the sender is not found in the member list;
			// otherwise the sender's colour is used. The line is formatted from the name and
			// message and marked for logging.
			Primitive.Color color = new Primitive.Color(0, 0, 0);
			if (WeatherTypingApplication.Instance.WTClient.ClientInstance.GetMember(com.MemberName) != null)
			{
				color = WeatherTypingApplication.Instance.WTClient.ClientInstance.GetMember(com.MemberName).Color;
			}
			AddString(string.Format(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "LobbyMessage"), com.MemberName, com.Message), color, true);

			return true;
		}

		/// <summary>
		/// メッセージを追加
		/// </summary>
		/// <param name="s"></param>
		/// <param name="c"></param>
		/// <param name="log"></param>
		private void AddString(string s, Primitive.Color c, bool log)
		{
			UIDispatcher.UIDispatch(delegate
			{
				// All work runs inside the UI dispatch. "Near the bottom" means within 10 px of
				// the end: with ScrollableHeight 500, an offset of 492 passes (492 >= 490) and the
				// new paragraph is scrolled into view once loaded, while an offset of 400 leaves
				// the view where it is.
				ScrollViewer viewer = VisualHelper.FindVisualChild<ScrollViewer>(_scroll);
				bool bottom = viewer.VerticalOffset >= viewer.ScrollableHeight - 10;

				Paragraph para = new Paragraph(new Run(s) { Foreground = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = c.R, G = c.G, B = c.B }) });
				if (bottom)
				{
					para.Loaded += OnCommentAdded;
				}
				_text.Blocks.Add(para);

				// Only chat comments are logged (AddSystem passes false), and only when
				// SaveLobbyLog is set. The file name pads the year to 4 digits and the month and
				// day to 2, so all lines from one day share a file, and each line is prefixed with
				// HH:mm:ss.
				if (WeatherTypingConfig.Instance.SaveLobbyLog && log)
				{
					try
					{
						DateTime time = DateTime.Now;
						string folderpath = System.IO.Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString(CommonWT.ResourceModule, "FolderChat"));
						string filename = String.Format("{0}{1:D4}{2:D2}{3:D2}.{4}", ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ChatName"), time.Year, time.Month, time.Day, ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ChatExt"));
						string info = String.Format("{0:D2}:{1:D2}:{2:D2} {3}", time.Hour, time.Minute, time.Second, s);
						Folder folder = new Folder(folderpath);
						if (!folder.IsExist()) Folder.Create(folderpath);
						using (StreamWriter sw = new com.garvilin.Common.IO.File(System.IO.Path.Combine(folderpath, filename)).GetOutputWriter(true))
						{
							sw.WriteLine(info);
						}
					}
					catch (IOException e)
					{
						// Only IOException is caught and logged; any other exception from the log
						// write leaves the dispatched delegate.
						LogWriter.Instance.Out("Save Chat Log Failed: " + e.Message, LogWriter.LogLevel.Error);
					}
				}
			});
		}

		public void OnCommentAdded(object sender, RoutedEventArgs e)
		{
			Paragraph p = sender as Paragraph;
			// The handler detaches itself first, so it runs once for each paragraph that was added
			// while the view was near the bottom.
			p.Loaded -= OnCommentAdded;
			p.BringIntoView();

			// The main window flashes only when the application's Synched flag is false.
			if (WeatherTypingApplication.Instance.Synched == false)
			{
				Window w = System.Windows.Application.Current.MainWindow as MainWindow;
				(w as MainWindow).Flash();
			}
		}

		/// <summary>
		/// システムメッセージが追加された
		/// </summary>
		/// <param name="command"></param>
		protected bool AddSystem(LobbyCommand command)
		{
			LobbyCommandSystem com = command as LobbyCommandSystem;

			// System messages are white and never written to the chat log.
			AddString(com.Message, new Primitive.Color(255, 255, 255), false);

			return true;
		}

		/// <summary>
		/// スプリッタが更新されました
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
		{
			// Records the splitter size for this Mode; it pairs with SplitterInit in Init.
			WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(Mode);
		}

		/// <summary>
		/// ゲーム中ステートか
		/// </summary>
		public bool IsInGame()
		{
			// True when the player's own member is started, hosting or connected; false when there
			// is no client, instance or own member.
			if (Client == null || Client.ClientInstance == null)
			{
				return false;
			}
			LobbyMember self = Client.ClientInstance.GetMember(Client.PlayerName);
			if (self == null)
			{
				return false;
			}
			if (self.Start)
			{
				return true;
			}
			if (self.Host)
			{
				return true;
			}
			if (self.Connect)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// ゲーム待ちステートか
		/// </summary>
		public bool IsWaitGame()
		{
			// Differs from IsInGame only for a started member: Host true and Start false gives
			// true, but Start true gives false.
			if (Client == null)
			{
				return false;
			}
			if (Client.ClientInstance == null)
			{
				return false;
			}
			LobbyMember self = Client.ClientInstance.GetMember(Client.PlayerName);
			if (self == null)
			{
				return false;
			}
			if (self.Start)
			{
				return false;
			}
			if (self.Host)
			{
				return true;
			}
			if (self.Connect)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 切り替え可能か
		/// </summary>
		public bool IsChangeEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// 切り替え
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnChange(object sender, RoutedEventArgs e)
		{
			// The popup opens above _panel, shifted left and up by its own last measured width and
			// height.
			_popup.PlacementTarget = _panel;
			_popup.Placement = PlacementMode.Top;
			_popup.HorizontalOffset = -_popup.ActualWidth;
			_popup.VerticalOffset = -_popup.ActualHeight;

			_popup.PlayerName = WeatherTypingConfig.Instance.PlayerName;
			_popup.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
			_popup.PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
			// The confirmation field is filled with the same stored password, so the two fields
			// match until the user edits them.
			_popup.PlayerPasswordConfirm = WeatherTypingConfig.Instance.PlayerPassword;
			_popup.PlayerLink = WeatherTypingConfig.Instance.PlayerLink;

			_popup.IsOpen = true;
			_popup.SetFocus();
		}

		/// <summary>
		/// ホストに出来るか
		/// </summary>
		public bool IsHostEnabled
		{
			get
			{
				// The player can host only when not started, hosting or connected.
				return !IsInGame();
			}
		}

		/// <summary>
		/// ホストする
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnHost(object sender, RoutedEventArgs e)
		{
			if (IsHostEnabled)
			{
				WeatherTypingApplication.Instance.WTClient.Host();
			}
		}

		/// <summary>
		/// 接続して問題ないか
		/// </summary>
		public bool IsConnectEnabled
		{
			get
			{
				if (IsInGame())
				{
					return false;
				}

				// Connecting needs a selected member that is hosting and has not started, while
				// the player is not in a game.
				LobbyMember member = _members.SelectedItem as LobbyMember;
				if (member == null)
				{
					return false;
				}

				if (!member.Host)
				{
					return false;
				}
				if (member.Start)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// 接続する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnConnect(object sender, RoutedEventArgs e)
		{
			// The type is checked again before the cast, so a non-member selection never reaches
			// Connect.
			if (IsConnectEnabled && _members.SelectedItem is LobbyMember)
			{
				WeatherTypingApplication.Instance.WTClient.Connect(_members.SelectedItem as LobbyMember);
			}
		}

		/// <summary>
		/// 黙らせて開始できるか
		/// </summary>
		public bool IsShutupEnabled
		{
			get
			{
				// Reads the application's WTClient rather than Client; true only when the local
				// member is hosting and has not started.
				if (WeatherTypingApplication.Instance.WTClient == null ||
					WeatherTypingApplication.Instance.WTClient.ClientInstance == null ||
					WeatherTypingApplication.Instance.WTClient.ClientInstance.LocalMember == null)
				{
					return false;
				}
				if (WeatherTypingApplication.Instance.WTClient.ClientInstance.LocalMember.Start)
				{
					return false;
				}
				return WeatherTypingApplication.Instance.WTClient.ClientInstance.LocalMember.Host;
			}
		}

		/// <summary>
		/// 黙らせて開始する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnShutup(object sender, RoutedEventArgs e)
		{
			if (IsShutupEnabled)
			{
				// AutoStart is issued on the UI thread, the same command the "gamestart" callback
				// uses for connected players.
				UIDispatcher.UIDispatch(delegate
				{
					_parent.OnCommand(PageMode.Command.AutoStart);
				});
			}
		}

		/// <summary>
		/// A selection change affects only the host and connect flags; the shutup flag does not
		/// depend on the selection.
		/// </summary>
		private void OnMemberChanged(object sender, SelectionChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("IsHostEnabled"));
				PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
			}
		}

		/// <summary>
		/// Pushes the text to Comment on every change, so OnSay and Commit always see what is
		/// currently typed.
		/// </summary>
		private void OnCommentChanged(object sender, TextChangedEventArgs e)
		{
			(sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}
}
