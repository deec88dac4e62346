/*
 * Runs a typing match. Keyboard, IME, touch and mouse input becomes queued commands, which each
 * frame pass through the local player's PrePlayer and then through every player's game state.
 * Actions, words, rules and player data are exchanged with peers through the last P2PClient in a
 * list. Exec is the frame loop: it waits until every playing participant has an action queued,
 * starts the game on the first sync, runs each player, then chooses between the next word and game
 * over. Received messages all go through OnReceive, which is also how a recorded MessageHolder is
 * replayed and how a gallery feeds its own actions back. The static Instance, the player
 * collection, the game mode and the word-choice state are shared by all of these paths.
 */
using com.garvilin.Common;
using com.garvilin.Common.App;
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.Sound;
using com.garvilin.Common.UI;
using com.garvilin.Common.UI.MessagePanel;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.view;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.Lobby;
using com.garvilin.Lobby.game;
using com.garvilin.Lobby.view;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.game
{
	/// <summary>
	/// ワードタイピング本体クラス
	/// </summary>
	public class WeatherTypingApplication : ApplicationBase
		, IKeyboardListener, ITouchListener, IMouseListener
		, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised by the Started and IsShutUp setters. IsShutUp reports the property name "ShutUp",
		/// not "IsShutUp", so listeners must compare against that string.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// アプリケーションのインスタンス
		/// </summary>
		public static WeatherTypingApplication Instance { get; set; }

		/// <summary>
		/// 選択肢を初期化したか
		/// </summary>
		public bool Initialized { get; set; }

		/// <summary>
		/// ゲームを開始しているか
		/// </summary>
		public bool _started;
		/// <summary>
		/// Set true in OnStartApp and false in OnInitApp and OnStopApp. EndP2P and BackPrevAsync
		/// call End only while it is true, so it is the guard against ending a game twice.
		/// </summary>
		public bool Started
		{
			get { return _started; }
			set
			{
				_started = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Started"));
			}
		}

		/// <summary>
		/// 画面が同期されているか
		/// </summary>
		public bool Synched { get; set; }

		/// <summary>
		/// ギャラリー
		/// </summary>
		public bool IsGallery { get; set; }

		/// <summary>
		/// WordHistory
		/// </summary>
		public List<string> WordHistory { get; set; }

		/// <summary>
		/// リプレイ再生速度
		/// </summary>
		public int Toggle { get; set; }

		/// <summary>
		/// プレーヤを追加する際にコールするデリゲート
		/// </summary>
		public delegate void ChangePlayerDelegate();

		/// <summary>
		/// Invoked before and after every AddPlayer and DestroyPlayer call, so a listener can
		/// bracket each change to the player collection.
		/// </summary>
		public ChangePlayerDelegate PreChangePlayer { get; set; }
		public ChangePlayerDelegate PostChangePlayer { get; set; }

		/// <summary>
		/// Starts as None. OnInitApp shows the title page for None and starts replay playback for
		/// Replay. BackPrevAsync and OnP2PError put it back to None, and most send and receive
		/// paths branch on it through GetGameMode.
		/// </summary>
		private GameMode _gamemode = GameMode.None;

		/// <summary>
		/// ゲームのモード
		/// </summary>
		public enum GameMode
		{
			None,
			Single,
			BattleHost,
			BattleClient,
			CPU,
			Replay,
		};

		/// <summary>
		/// プレイヤーのID
		/// </summary>
		public string PlayerID { get; set; }

		/// <summary>
		/// Grows by the TimeDelta of each action message that OnReceive gets for the local player.
		/// It is not grown during a replay that has ReplayLocal set.
		/// </summary>
		public int Playtime { get; private set; }

		private const string INVALID_WORD_HASH = "";

		/// <summary>
		/// アプリケーション名
		/// </summary>
		public const string AppName = "WeatherTyping";

		/// <summary>
		/// 部屋名
		/// </summary>
		public const string GlobalRoom = "Weather Typing";

		/// <summary>
		/// Set by SetWordFile and read by CreateWord when the word list is rebuilt.
		/// </summary>
		private File _wordfile;
		/// <summary>
		/// Created lazily by CreateWord. InitWord draws the next word from it with NextWord when
		/// this side is the one that sends words.
		/// </summary>
		private Words _words;
		/// <summary>
		/// The word currently being played. DetermineWordV3 or DetermineWordV4 picks it,
		/// ReceiveWord hands it to every player, and InitWord(true) clears it before the next word
		/// is requested.
		/// </summary>
		private Words.Word _word;
		/// <summary>
		/// CurrentTime when the current word started, set by ChangeState on entering the game state
		/// and by ReceiveWord. InWaitTime measures each player's minimum display time from this
		/// value.
		/// </summary>
		private long _wordstart;

		private History _history;

		/// <summary>
		/// Stays null until AddPlayer creates a Local player and becomes null again when
		/// DestroyPlayer removes it. Exec, OnComposing and ClearKey check for null, but most other
		/// paths dereference it directly.
		/// </summary>
		private PlayerLocal _localplayer;
		/// <summary>
		/// Kept sorted by player ID by AddPlayer. RemoveAllPlayers replaces it with a new
		/// collection, so a reference obtained earlier from GetAllPlayers keeps pointing at the old
		/// one.
		/// </summary>
		private ObservableCollection<Player> _players = new ObservableCollection<Player>();
		/// <summary>
		/// Round-robin cursor that DetermineWordV3 uses to pick whose word is played. It is
		/// recreated whenever players are added, or removed after the first word, because an
		/// enumerator over a changed collection throws on MoveNext.
		/// </summary>
		private IEnumerator _wordchoice;
		/// <summary>
		/// Stays false until the first word message arrives. Until then DestroyPlayer does not
		/// rebuild the word-choice enumerator.
		/// </summary>
		private bool _wordchoiceInit;
		private string _playername = string.Empty;
		private bool _shutup = false;
		/// <summary>
		/// Number of frames Exec has fully completed. SendAction is tied to it, and replayed
		/// actions are held back until it reaches their recorded Frame.
		/// </summary>
		private int _frame = 0;

		public bool IsShutUp
		{
			get { return _shutup; }
			set
			{
				_shutup = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShutUp"));
			}
		}

		/// <summary>
		/// ルール凍結時のコールバック
		/// </summary>
		public delegate void ShutUpDelegate();

		public ShutUpDelegate ShutUpCallback { get; set; }

		/// <summary>
		/// リスタート用コールバックと変数
		/// </summary>
		public delegate void RestartDelegate();

		public RestartDelegate RestartCallback { get; set; }

		/// <summary>
		/// プレイを記録するか
		/// </summary>
		public bool IsEnableRecord { get; set; }

		/// <summary>
		/// マウスカーソルを表示しているか
		/// </summary>
		public bool IsShowMouse { get; set; } = true;

		/// <summary>
		/// Frame number whose actions were last sent. It starts at -1 so that frame 0 sends.
		/// Because _frame advances only when a frame runs to the end, a frame that stops early for
		/// lack of sync sends nothing more until the frame number moves on.
		/// </summary>
		private int _lastframe = -1;
		/// <summary>
		/// Left and right Shift are tracked separately, so InputKey can merge them and ResetKey can
		/// release them.
		/// </summary>
		private bool _lshift = false;
		private bool _rshift = false;
		/// <summary>
		/// Ctrl is tracked only to recognise Ctrl+Semicolon and Ctrl+Minus as zoom keys. The Ctrl
		/// key itself is never forwarded.
		/// </summary>
		private bool _ctrl = false;
		/// <summary>
		/// Latest word received from each player, or null once consumed. AddPlayer creates the
		/// entry and DestroyPlayer sets it to null without removing the key.
		/// </summary>
		private Dictionary<Player, Words.Word> _receiveword = new Dictionary<Player, Words.Word>();
		private INavigator _navigator;

		/// <summary>
		/// Record of received messages that WriteReplay saves. ReadReplay fills it, and
		/// ProcReplayCommand then plays it back through OnReceive.
		/// </summary>
		private MessageHolder _messageholder = new MessageHolder();
		/// <summary>
		/// Pending input commands. OnKey, OnTouch and Commit append to it under lock(this), and
		/// ProcExecCommand drains it once per frame.
		/// </summary>
		private List<InputCommand> _actions = new List<InputCommand>();

		/// <summary>
		/// Set when the P2P link drops while not ending on purpose. StartP2P then shows
		/// ErrorDisconnect instead of connecting, until InitP2P clears it.
		/// </summary>
		private bool _connectError;
		/// <summary>
		/// Set by EndP2P and cleared by StartP2P. While set, error callbacks from the client are
		/// ignored and a disconnect does not set _connectError.
		/// </summary>
		private bool _isEnd;
		/// <summary>
		/// Once set, OnError and OnErrorAndNavigate stop showing messages until ResetError clears
		/// it.
		/// </summary>
		private bool _cancelSucceedeingError;

		/// <summary>
		/// Input customisation objects built for remote players in OnPlayerInfo.
		/// </summary>
		private List<IInputCustom> _inputCustoms = new List<IInputCustom>();
		/// <summary>
		/// Filled once by OnInitApp, keyed "click", "count", "miss", "ok", "start", "type" and the
		/// panned "type_l", "type_r", "miss_l", "miss_r". OnDestroyApp destroys and clears them.
		/// </summary>
		private Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();
		/// <summary>
		/// Replay clock for each recorded player ID, used by ProcReplayCommand to space out that
		/// player's actions by their TimeDelta.
		/// </summary>
		private Dictionary<string, long> _currenttimes = new Dictionary<string, long>();

		/// <summary>
		/// Http通信用クラスの初期化
		/// </summary>
		/// <returns></returns>
		public HTTP Http
		{
			// Builds a new HTTP object on every read, filling the proxy ID and password from
			// config when they are set. OnAuthorize is bound to the MainPage's ProxyAuth, so
			// App.Current.MainPage must be a MainPage.
			get
			{
				HTTP r = new HTTP();

				if (WeatherTypingConfig.Instance.ProxyID != null)
				{
					r.Credential.ID = WeatherTypingConfig.Instance.ProxyID;
				}
				if (WeatherTypingConfig.Instance.ProxyPassword != null)
				{
					r.Credential.Password = WeatherTypingConfig.Instance.ProxyPassword;
				}
				r.OnAuthorize = ((MainPage)App.Current.MainPage).ProxyAuth;

				return r;
			}
		}

		/// <summary>
		/// Every P2P client created by InitP2P. It is changed only under lock(this), and WTClient
		/// always means the most recently added one.
		/// </summary>
		private List<P2PClient> _p2pclient = new List<P2PClient>();

		/// <summary>
		/// 通信クライアントを取得する
		/// </summary>
		/// <returns></returns>
		public P2PClient WTClient
		{
			get
			{
				// With no client yet, or after the last one was destroyed, this returns null.
				// SendMessage relies on that to drop messages silently.
				if (_p2pclient.Count() == 0)
				{
					return null;
				}
				return _p2pclient.Last();
			}
		}

		/// <summary>
		/// Address and host of the last successful StartP2P call, reused when StartP2P is called
		/// with a null address, for example to reconnect.
		/// </summary>
		private string _lastServer = "";
		private string _lastHost = "";

		/// <summary>
		/// P2P通信クライアントの初期化
		/// </summary>
		/// <param name="server">通信待ち受けT/F</param>
		public void InitP2P(bool server)
		{
			// Clears error suppression and the disconnect flag and removes every player before
			// building a client, so nothing from the previous connection carries over. The new
			// client is only created and registered here; StartP2P begins the client side.
			ResetError();

			_connectError = false;
			RemoveAllPlayers();

			P2PClient r = new P2PClient(PlayerID);
			// Informational messages from the client are shown in a modal OK box on the UI thread.
			r.OnInformation += async (string message) =>
			{
				await OnInformation(message);
			};
			r.OnError += async (TcpEndPoint.ErrorCode error) =>
			{
				// After EndP2P has set _isEnd, errors raised while the connection shuts down are
				// not shown.
				if (_isEnd)
					return;

				// With a lobby host or direct connection, the lobby wait is cancelled and the user
				// is sent back to the chat page. A plain disconnect only shows the message, and
				// its true argument blocks later messages. Any other error also cancels the game
				// and ends the lobby.
				if (LobbyCS.Instance != null && (LobbyCS.Instance.Connection == ConnectionID.Host || LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Direct))
				{
					LobbyCS.Instance.Cancel();
					OnErrorAndNavigate(GetError(error), PageChat.Instance());
				}
				else if (error == TcpEndPoint.ErrorCode.Disconnected)
				{
					OnError(GetError(error), true);
				}
				else
				{
					OnError(GetError(error), true);
					Cancel();

					if (LobbyCS.Instance != null)
					{
						LobbyCS.Instance.EndLobby();
					}
				}

				// Outside a running game, the failed connection is torn down here: players
				// removed, then WTClient ended and destroyed.
				if (!IsStart())
				{
					Instance.RemoveAllPlayers();
					await EndP2P(WTClient);
					DestroyP2P(WTClient);
				}
			};
			r.OnDisconnectP2P += () =>
			{
				// Each remote player is removed by a synthetic remove message through OnReceive,
				// the same path as a real departure. The loop walks a copy because removal changes
				// _players.
				Player[] remove = new List<Player>(_players).ToArray();
				foreach (Player player in remove)
				{
					if (player != _localplayer)
					{
						OnReceive(new P2PMessageRemovePlayer { PlayerID = player.ID });
					}
				}
				// Only an unexpected disconnect sets the flag; one that follows EndP2P does not.
				if (!_isEnd)
				{
					_connectError = true;
				}
			};
			r.OnReceive = OnReceive;
			r.AppName = AppName;
			r.PlayerName = WeatherTypingConfig.Instance.PlayerName;
			r.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
			r.Platform = DeviceHelper.PlatformName;
			// Both battle modes make a non-local client with the Host connection type and carry
			// the gallery setting. Every other mode, Replay included, uses a local Connect client
			// that is never a gallery.
			if (GetGameMode() == GameMode.BattleHost)
			{
				r.IsLocal = false;
				r.IsGallery = this.IsGallery;
				r.Connection = P2PClient.ConnectionType.Host;
			}
			else if (GetGameMode() == GameMode.BattleClient)
			{
				r.IsLocal = false;
				r.IsGallery = this.IsGallery;
				r.Connection = P2PClient.ConnectionType.Host;
			}
			else
			{
				r.IsLocal = true;
				r.IsGallery = false;
				r.Connection = P2PClient.ConnectionType.Connect;
			}

			// Taken together with the same lock in DestroyP2P and OnDestroyApp, so the client list
			// is never copied while it is being changed.
			lock (this)
			{
				_p2pclient.Add(r);
			}

			// Only a caller that must accept peers starts the listening server. OnInitApp's replay
			// setup passes false.
			if (server)
			{
				r.StartP2PServer();
			}
		}

		/// <summary>
		/// P2P通信クライアントの受信処理開始
		/// </summary>
		/// <param name="serverAddress">ターゲットサーバIPアドレス</param>
		/// <param name="host">ホストID</param>
		public void StartP2P(string serverAddress, string host)
		{
			// Clears _isEnd so errors on this connection are reported again, and resets the
			// version so that AdjustVersion in OnAddPlayer starts from this application's own
			// version.
			_isEnd = false;

			VersionWeatherTyping.InstanceApp.ResetVersion();

			// In Replay no connection is made; only the flag and version resets above take effect.
			if (GetGameMode() != GameMode.Replay)
			{
				if (_connectError)
				{
					UIDispatcher.UIDispatch(async () =>
					{
						await ((MainPage)App.Current.MainPage).Show(ResourceManager.Instance.GetString("ErrorDisconnect"));
					});

					return;
				}
				
				// A null address means reuse the last pair. With no earlier call, the stored
				// values are the initial empty strings.
				if (serverAddress != null)
				{
					_lastServer = serverAddress;
					_lastHost = host;
				}
				else
				{
					serverAddress = _lastServer;
					host = _lastHost;
				}

				// Requires InitP2P to have run first; otherwise WTClient is null here.
				WTClient.StartP2PClient(serverAddress, host);
			}
		}

		/// <summary>
		/// P2P通信クライアントの受信処理終了
		/// </summary>
		/// <param name="client">通信クライアントオブジェクト</param>
		/// <returns>処理スレッド</returns>
		public async Task EndP2P(P2PClient client)
		{
			// A running game is ended before the client stops, so results are settled while the
			// link is still up.
			if (Started)
			{
				await End();
			}

			_isEnd = true;

			// _isEnd is set even when client is null. In Replay the client is never told to stop.
			if (GetGameMode() != GameMode.Replay)
			{
				if (client == null)
				{
					return;
				}
				client.EndP2PClient();
			}
		}

		/// <summary>
		/// P2P通信オブジェクトの終了
		/// </summary>
		/// <param name="client">通信クライアントオブジェクト</param>
		public void DestroyP2P(P2PClient client)
		{
			// Stops the server side of the client and drops it from the list. The next most recent
			// client, if any, becomes WTClient.
			if (client == null)
			{
				return;
			}
			client.EndP2PServer();

			lock (this)
			{
				_p2pclient.Remove(client);
			}
		}

		private string GetError(TcpEndPoint.ErrorCode error)
		{
			string error_txt = "";

			// Each TCP error code maps to a resource key, and the localized text is returned.
			switch (error)
			{
				case TcpEndPoint.ErrorCode.NotAllowed:
					error_txt = "TcpNotAllowed";
					break;
				case TcpEndPoint.ErrorCode.CantHost:
					error_txt = "TcpCantHost";
					break;
				case TcpEndPoint.ErrorCode.CantConnect:
					error_txt = "TcpCantConnect";
					break;
				case TcpEndPoint.ErrorCode.NoNetwork:
					error_txt = "TcpNoNetwork";
					break;
				case TcpEndPoint.ErrorCode.NetworkUsed:
					error_txt = "TcpNetworkUsed";
					break;
				case TcpEndPoint.ErrorCode.Disconnected:
					error_txt = "TcpDisconnected";
					break;
				default:
					break;
			}

			return ResourceManager.Instance.GetString(error_txt);
		}

		/// <summary>
		/// プレイヤー情報を初期化する
		/// </summary>
		public void ResetAllPlayers()
		{
			// Clears the per-game info of every player and of the local player's PrePlayer. A
			// local player must exist.
			foreach (Player player in _players)
			{
				player.ClearInfo();
			}

			_localplayer.PrePlayer.ClearInfo();
		}

		/// <summary>
		/// プレーヤを全員削除する
		/// </summary>
		public void RemoveAllPlayers()
		{
			// Works on a copy because DestroyPlayer removes from _players while it runs. It passes
			// false, so losing a host here never triggers the disconnect handling in
			// DestroyPlayer.
			List<Player> removeplayers = new List<Player>();
			removeplayers.AddRange(GetAllPlayers());
			foreach (Player player in removeplayers)
			{
				DestroyPlayer(player.ID, false);
			}
			_players = new ObservableCollection<Player>();
		}

		/// <summary>
		/// 情報メッセージを表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		public async Task OnInformation(string message)
		{
			// Waits until the user has closed the box, so callers that await it are blocked until
			// then.
			await UIDispatcherAsync<MessageBoxResult>.UIDispatchAsync(async () =>
			{
				return await ((MainPage)App.Current.MainPage).Show(message, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
			});
		}

		/// <summary>
		/// 警告メッセージを表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <returns>OKが選択されたか</returns>
		public async Task<bool> OnWarning(string message)
		{
			// True only when the user chooses OK; Cancel or closing returns false.
			return await UIDispatcherAsync<bool>.UIDispatchAsync(async () =>
			{
				return await ((MainPage)App.Current.MainPage).Show(message, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK;
			});
		}

		/// <summary>
		/// エラー表示の抑止を解除する
		/// </summary>
		public void ResetError()
		{
			_cancelSucceedeingError = false;
		}

		/// <summary>
		/// エラーメッセージを表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="cancelSucceedeingError">以降のエラー表示を抑止するか</param>
		public void OnError(string message, bool cancelSucceedeingError = false)
		{
			// The suppression flag is checked on the UI thread when the dispatched action runs.
			// Example: a Disconnected error with true shows its message and sets the flag, so a
			// later OnError for the same failure is silent until ResetError.
			UIDispatcher.UIDispatch(async () =>
			{
				if (!_cancelSucceedeingError)
				{
					if (cancelSucceedeingError)
					{
						_cancelSucceedeingError = true;
					}
					await ((MainPage)App.Current.MainPage).Show(message);
				}
			});
		}

		/// <summary>
		/// エラーメッセージを表示してページ遷移する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="page">遷移先ページオブジェクト</param>
		public void OnErrorAndNavigate(string message, Page page)
		{
			// The message is subject to suppression, but navigation to the given page always
			// happens, so a second failure still moves the user back.
			UIDispatcher.UIDispatch(async () =>
			{
				if (!_cancelSucceedeingError)
				{
					_cancelSucceedeingError = true;
					await ((MainPage)App.Current.MainPage).Show(message);
				}
				NavigateBack(page);
			});
		}

		/// <summary>
		/// IKeyboardListener実装 キー
		/// </summary>
		/// <param name="key">キーコード</param>
		/// <returns>取得結果</returns>
		public bool OnKey(int key)
		{
			// Backspace is also forwarded to the platform keyboard service when one exists, and
			// the key is still queued below.
			if (key == Common.IO.KeyCode.Backspace)
			{
				if (DependencyService.Get<IKeyboard>() != null)
				{
					DependencyService.Get<IKeyboard>().Backspace();
				}
			}
			// IME入力時とギャラリーはキー入力を受け付けない
			if (key != Common.IO.KeyCode.Escape)
			{
				// Escape is exempt from the IME and gallery checks so that leaving the game still
				// works in those states.
				if (DependencyService.Get<IKeyboard>() != null && DependencyService.Get<IKeyboard>().KeyboardMode == KeyboardMode.IME)
				{
					return true;
				}
				if (_localplayer.IsGallery)
				{
					return true;
				}
			}
			// Without the input-method plugin, numeric-keypad codes are mapped to their
			// main-keyboard equivalents through TenkeyMap before queuing.
			if (!VersionWeatherTyping.InstanceApp.IMPlugin())
			{
				if (KeyCodeHelper.TenkeyMap.ContainsKey(key))
				{
					key = KeyCodeHelper.TenkeyMap[key];
				}
			}

			InputCommand action = new InputCommand(InputCommand.CommandType.key, CommandItem.Kind.key, key, CommandItem.Result.None);

			// The lock matches the other writers of _actions. ProcExecCommand consumes the queue
			// on the next frame.
			lock (this)
			{
				_actions.Add(action);
			}

			// Typing hides the mouse cursor, and OnMouseMove shows it again once the pointer
			// actually moves.
			if (IsShowMouse && DependencyService.Get<IMouse>() != null)
			{
				DependencyService.Get<IMouse>().IsShowMouse = false;
				IsShowMouse = false;
			}

			return true;
		}

		/// <summary>
		/// IKeyboardListener実装 入力
		/// </summary>
		/// <param name="text">文字列入力</param>
		/// <returns>取得結果</returns>
		public bool OnComposing(string text)
		{
			// Returns true only when this text completed the composition. Callers get false on
			// cancel, on partial progress and when input is ignored.
			bool correct = false;
			LogWriter.Instance.Out("OnComposing:" + text, LogWriter.LogLevel.Important);

			// On mobile, when a physical keyboard is attached but disabled in config, composition
			// input is ignored.
			if (DeviceHelper.IsMobile() && !WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && DependencyService.Get<IKeyboard>().IsExistPhysical)
			{
				return correct;
			}

			if (_localplayer == null || _localplayer.PrePlayer == null)
			{
				return correct;
			}

			// The previous count of correct composite characters lets the code below play a typing
			// sound only when the composition got further.
			int prevcomposite = _localplayer.PrePlayer.CompositeCorrect;
			bool detectCancel, detectComplete;
			_localplayer.PrePlayer.SetComposite(text, out detectComplete, out detectCancel);
			// A cancelled composition still goes through Commit, but with false, so the platform
			// keyboard's composition is not cleared. A completed one clears it and plays the
			// typing sound.
			if (detectCancel)
			{
				LogWriter.Instance.Out("Commit(false)", LogWriter.LogLevel.Important);
				Commit(false);
			}
			else if (detectComplete)
			{
				Commit(true);
				LogWriter.Instance.Out("Commit(true)", LogWriter.LogLevel.Important);
				PlaySound("type");
				correct = true;
			}
			if (prevcomposite < _localplayer.PrePlayer.CompositeCorrect)
			{
				PlaySound("type");
			}

			return correct;
		}

		/// <summary>
		/// IKeyboardListener実装 入力サポートキーボード
		/// </summary>
		/// <param name="text">文字列入力</param>
		/// <returns>取得結果</returns>
		public bool OnCommit(string text)
		{
			// Handles committed text from an input-assist keyboard. It always returns true,
			// including when input is ignored for the disabled physical keyboard case.
			LogWriter.Instance.Out("Commit:" + text, LogWriter.LogLevel.Important);

			if (DeviceHelper.IsMobile() && !WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && DependencyService.Get<IKeyboard>().IsExistPhysical)
			{
				return true;
			}

			// With no correct composition yet, a single-character commit is run through
			// OnComposing and then Commit(true). Longer text in this state is dropped.
			if (_localplayer.PrePlayer.CompositeCorrect == 0)
			{
				if (text.Length == 1)
				{
					OnComposing(text);
					Commit(true);
				}
			}
			else
			{
				// Only characters at the same index in both strings are kept, plus a trailing
				// space when text is exactly one longer and ends in a space. Example: composite
				// "abc" and text "abx " give "ab ", which Commit then turns into keys.
				string correct = "";
				string comp = _localplayer.PrePlayer.CompositeString;
				for (int i = 0; i < comp.Length; i++)
				{
					if (i < text.Length && comp[i] == text[i])
					{
						correct += text[i];
					}
				}
				if (text.Length == comp.Length + 1 && text.Last() == ' ')
				{
					correct += " ";
				}

				_localplayer.PrePlayer.CompositeString = correct;
				Commit(false);
			}

			return true;
		}

		/// <summary>
		/// Turns each character of the composite string into key codes with the local player's key
		/// filter and queues them as key commands, then empties the composite. With notifySystem,
		/// the platform keyboard's own composition is cleared too.
		/// </summary>
		private void Commit(bool notifySystem)
		{
			string comp = _localplayer.PrePlayer.CompositeString;

			for (int i = 0; i < comp.Length; i++)
			{
				var keys = _localplayer.CurrentInputMethod.KeyFilter.Convert(comp[i], true, CurrentTime, _localplayer.CurrentKeyCustom);

				// Keys are dropped only while the local player is in the game state and still
				// inside the word's minimum display time. A character that converts to no keys
				// adds nothing either way.
				if (keys.Count() != 0 || (_localplayer.GetState() != GameStateGame.Instance || !InWaitTime(_localplayer)))
				{
					foreach (var key in keys)
					{
						InputCommand action = new InputCommand(InputCommand.CommandType.key, CommandItem.Kind.key, key, CommandItem.Result.None);

						lock (this)
						{
							_actions.Add(action);
						}

						LogWriter.Instance.Out(_localplayer.Name + ":event[" + key + "]", LogWriter.LogLevel.Important);
					}
				}
			}

			bool detectCancel, detectComplete;
			_localplayer.PrePlayer.SetComposite("", out detectCancel, out detectComplete);
			if (notifySystem && DependencyService.Get<IKeyboard>() != null)
			{
				DependencyService.Get<IKeyboard>().ClearComposite();
			}
		}

		/// <summary>
		/// キーボードから入力を受け取る
		/// </summary>
		public void InputKey()
		{
			if (_localplayer.CurrentInputMethod == null)
			{
				return;
			}

			// The native call returns a pointer to count consecutive KeyData structures. The
			// pointer is advanced by the marshalled struct size each step, so reading more than
			// count entries would run past the buffer.
			IntPtr p = IntPtr.Zero;
			int count = 0;
			CommonNative.Instance.Functions.getKeyboard(ref p, ref count);
			for (int i = 0; i < count; i++)
			{
				CommonNative.KeyData key = Marshal.PtrToStructure<CommonNative.KeyData>(p);
				p = IntPtr.Add(p, Marshal.SizeOf<CommonNative.KeyData>());
				int vkey = (int)key.VirtualKey;
				bool pressed = key.Pressed;
				int keycode = vkey;

				// Both shift keys are merged into one logical Shift. A press or release of
				// one side is swallowed while the other is held, so the filter sees a single press
				// and a single release.
				if (pressed && vkey == Common.IO.KeyCode.Shift)
				{
					_lshift = true;
					if (_rshift)
					{
						continue;
					}
					keycode = Common.IO.KeyCode.Shift;
				}
				if (!pressed && vkey == Common.IO.KeyCode.Shift)
				{
					_lshift = false;
					if (_rshift)
					{
						continue;
					}
					keycode = Common.IO.KeyCode.Shift;
				}
				if (pressed && vkey == (int)Common.Util.KeyCode.RightShift)
				{
					_rshift = true;
					if (_lshift)
					{
						continue;
					}
					keycode = Common.IO.KeyCode.Shift;
				}
				if (!pressed && vkey == (int)Common.Util.KeyCode.RightShift)
				{
					_rshift = false;
					if (_lshift)
					{
						continue;
					}
					keycode = Common.IO.KeyCode.Shift;
				}

				// KeyboardなどからのIME起動操作なので無視する
				if (keycode == Common.IO.KeyCode.Kanji || keycode == Common.IO.KeyCode.CapsLock || keycode == Common.IO.KeyCode.Kana
					|| keycode == Common.IO.KeyCode.Win || keycode == Common.IO.KeyCode.PrintScreen || keycode == Common.IO.KeyCode.ScrollLock || keycode == Common.IO.KeyCode.Pause)
				{
					continue;
				}

				// Ctrl and Alt presses and releases never reach the key filter. Ctrl is only
				// remembered so the zoom shortcuts below can be recognised.
				if (pressed && keycode == Common.IO.KeyCode.Ctrl)
				{
					_ctrl = true;
					continue;
				}
				else if (!pressed && keycode == Common.IO.KeyCode.Ctrl)
				{
					_ctrl = false;
					continue;
				}
				else if (pressed && keycode == Common.IO.KeyCode.Alt)
				{
					continue;
				}
				else if (!pressed && keycode == Common.IO.KeyCode.Alt)
				{
					continue;
				}
				else if (_ctrl & pressed && keycode == Common.IO.KeyCode.Semicolon)
				{
					ZoomUp();
					continue;
				}
				else if (_ctrl && !pressed && keycode == Common.IO.KeyCode.Semicolon)
				{
					continue;
				}
				else if (_ctrl & pressed && keycode == Common.IO.KeyCode.Minus)
				{
					ZoomDown();
					continue;
				}
				else if (_ctrl && !pressed && keycode == Common.IO.KeyCode.Minus)
				{
					continue;
				}

				// During replay without local play, only the speed keys and a press of the end key
				// (Escape) are taken.
				if (GetGameMode() == GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal)
				{
					if (pressed && keycode == Common.IO.KeyCode.PageUp)
					{
						Speedup();
						continue;
					}
					if (pressed && keycode == Common.IO.KeyCode.PageDown)
					{
						Speeddown();
						continue;
					}
					// 終了キー以外は受け付けない
					if (!pressed || keycode != Common.IO.KeyCode.Escape)
					{
						continue;
					}
				}

				// The filter can turn one physical key into zero or more output codes. They go to
				// OnKey only outside the word's display wait in the game state, and never during
				// the countdown state.
				var keys = _localplayer.CurrentInputMethod.KeyFilter.Convert(keycode, pressed, CurrentTime, _localplayer.CurrentKeyCustom);
				if (keys.Count > 0)
				{
					if (_localplayer.GetState() != GameStateGame.Instance || (!InWaitTime(_localplayer)))
					{
						if (_localplayer.GetState() != GameStateCount.Instance)
						{
							foreach (var outcode in keys)
							{
								OnKey(outcode);
								LogWriter.Instance.Out("local:input[" + outcode + "]", LogWriter.LogLevel.Debug);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 再生時のスピードアップ
		/// </summary>
		public void Speedup()
		{
			// Ignored during the countdown. Toggle is capped at 1 and FPSRate becomes Toggle * 5,
			// so from 0 one press gives FPSRate 5, which ProcReplayCommand uses to run replay time
			// five times faster.
			if (_localplayer.GetState() == GameStateCount.Instance)
			{
				return;
			}

			if (Toggle < 1)
			{
				Toggle++;
			}
			FPSRate = Toggle * 5;
			if (_localplayer.GetState() is GameStateGame)
			{
				(_localplayer.GetState() as GameStateGame).Update();
			}
		}

		/// <summary>
		/// 再生時のスピードダウン
		/// </summary>
		public void Speeddown()
		{
			// Toggle is floored at -1. From 0 one press gives FPSRate -5, and ProcReplayCommand
			// then divides elapsed time by 5. Returning to Toggle 0 gives FPSRate 0, which leaves
			// time unscaled.
			if (_localplayer.GetState() == GameStateCount.Instance)
			{
				return;
			}

			if (Toggle > -1)
			{
				Toggle--;
			}
			FPSRate = Toggle * 5;
			if (_localplayer.GetState() is GameStateGame)
			{
				(_localplayer.GetState() as GameStateGame).Update();
			}
		}

		/// <summary>
		/// シフトキーをクリアする
		/// </summary>
		public void ResetKey()
		{
			// Releases a Shift that is still held, for example across a game end, by passing a
			// synthetic release through the key filter. Without it, the filter could keep
			// producing shifted codes in the next game.
			_ctrl = false;
			int keycode = 0;
			if (_lshift || _rshift)
			{
				_lshift = false;
				_rshift = false;
				keycode = Common.IO.KeyCode.Shift;
				var keys = _localplayer.CurrentInputMethod.KeyFilter.Convert(keycode, false, CurrentTime, _localplayer.CurrentKeyCustom);
				foreach (int key in keys)
				{
					OnKey(key);
					LogWriter.Instance.Out("local:input[" + key + "]", LogWriter.LogLevel.Debug);
				}
			}
		}

		/// <summary>
		/// Cancels every player's current word, drains the PrePlayer's pending actions into a list
		/// that is thrown away, and empties the composition both here and on the platform keyboard.
		/// Called when a word ends and after a new word is applied.
		/// </summary>
		private void ClearKey()
		{
			foreach (Player player in _players)
			{
				player.CancelWord();
			}

			if (_localplayer != null)
			{
				List<ExecCommand> lc = new List<ExecCommand>();
				while (_localplayer.PrePlayer.HasAction())
				{
					_localplayer.PrePlayer.GetActions(lc);
				}
			}

			bool detectCancel, detectComplete;
			_localplayer.PrePlayer.SetComposite("", out detectCancel, out detectComplete);
			if (DependencyService.Get<IKeyboard>() != null)
			{
				DependencyService.Get<IKeyboard>().ClearComposite();
			}
		}

		/// <summary>
		/// IToucheListener実装
		/// </summary>
		/// <param name="target">タッチ入力</param>
		/// <returns>取得結果</returns>
		public bool OnTouch(int target)
		{
			// The target integer is cast straight to a CommandItem.Kind and queued as a click.
			// ProcExecCommand later passes it on only if the current state accepts it.
			CommandItem.Kind command = (CommandItem.Kind)target;

			InputCommand action = new InputCommand(InputCommand.CommandType.click, command, 0, CommandItem.Result.None);
			lock (this)
			{
				_actions.Add(action);
			}

			return true;
		}

		private async Task UpdateConfig()
		{
			await WeatherTypingConfig.Instance.WriteConfig();
		}

		/// <summary>
		/// 効果音を再生する
		/// </summary>
		/// <param name="name">効果音名</param>
		public void PlaySound(string name)
		{
			// Plays on the main thread only when sound is enabled in config. The dictionary
			// indexer throws KeyNotFoundException for a name that OnInitApp did not load.
			if (WeatherTypingConfig.Instance.IsSound && _sounds[name] != null)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					_sounds[name].Play();
				});
			}
		}

		/// <summary>
		/// IWheelListener実装
		/// </summary>
		/// <param name="delta">ホイール回転量</param>
		/// <param name="ctrl">Ctrlが同時に押されたか</param>
		/// <returns>取得結果</returns>
		public bool OnWheel(int delta, bool ctrl)
		{
			// Only a wheel turn with Ctrl held zooms: a positive delta zooms in, a negative one
			// zooms out. A zero delta or no Ctrl does nothing, and the event is always reported as
			// handled.
			if (ctrl)
			{
				if (delta > 0)
				{
					ZoomUp();
				}
				else if (delta < 0)
				{
					ZoomDown();
				}
			}
			return true;
		}

		private void ZoomUp()
		{
			WeatherTypingConfig.Instance.ZoomUp();
		}

		private void ZoomDown()
		{
			WeatherTypingConfig.Instance.ZoomDown();
		}

		private void InitKeyMap()
		{
		}

		/// <summary>
		/// IMouseListener実装 マウスエンター
		/// </summary>
		public void OnMouseEnter()
		{
		}

		private Common.Primitive.Point _pt;

		/// <summary>
		/// IMouseListener実装
		/// </summary>
		/// <param name="pt">マウス座標</param>
		public void OnMouseMove(Common.Primitive.Point pt)
		{
			// Shows the hidden cursor only when the pointer has really moved from the last stored
			// point, so repeated events at the same position after typing keep it hidden.
			if (!IsShowMouse && DependencyService.Get<IMouse>() != null)
			{
				if (_pt != null && _pt.X == pt.X && _pt.Y == pt.Y)
				{
					return;
				}
				DependencyService.Get<IMouse>().IsShowMouse = true;
				IsShowMouse = true;
			}

			_pt = pt;
		}

		/// <summary>
		/// IMouseListener実装 マウスリービング
		/// </summary>
		public void OnMouseLeave()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WeatherTypingApplication()
		{
			// viewmodel/GameState*.csの初期化
			var game = GameStateGame.Instance;

			ApplicationVersion.Instance = new VersionWeatherTyping();
		}

		/// <summary>
		/// ナビゲータの設定
		/// </summary>
		/// <param name="navigator">ナビゲータオブジェクト</param>
		public void SetNavigator(INavigator navigator)
		{
			_navigator = navigator;
		}

		/// <summary>
		/// アプリケーションの初期化
		/// </summary>
		protected override async Task OnInitApp()
		{
			// A second call after initialisation returns at once. Each P2P message type is
			// registered under a numeric ID that both peers must agree on, and OnDestroyApp clears
			// the registrations again.
			if (Initialized)
				return;

			P2PMessageBuilder.AddFactory(1, new P2PMessageAddPlayerFactory());
			P2PMessageBuilder.AddFactory(2, new P2PMessageRemovePlayerFactory());
			P2PMessageBuilder.AddFactory(255, new P2PMessageErrorFactory());
			P2PMessageBuilder.AddFactory(3, new P2PMessageGameInfoFactory());
			P2PMessageBuilder.AddFactory(4, new P2PMessagePlayerInfoFactory());
			P2PMessageBuilder.AddFactory(5, new P2PMessageActionFactory());
			P2PMessageBuilder.AddFactory(6, new P2PMessageWordFactory());
			P2PMessageBuilder.AddFactory(7, new P2PMessageCancelFactory());
			P2PMessageBuilder.AddFactory(8, new P2PMessageShutUpFactory());
			P2PMessageBuilder.AddFactory(9, new P2PMessageRestartFactory());
			P2PMessageBuilder.AddFactory(10, new P2PMessagePreActionFactory());
			P2PMessageBuilder.AddFactory(254, new P2PMessageCommandFactory());

			// Every sound file comes from the sound folder under the write folder, using the file
			// names held in resources.
			Folder soundfolder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderSound"), false);

			Sound sound;

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundClick"), false));
			_sounds.Add("click", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundCount"), false));
			_sounds.Add("count", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundMiss"), false));
			_sounds.Add("miss", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundOk"), false));
			_sounds.Add("ok", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundStart"), false));
			_sounds.Add("start", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundType"), false));
			_sounds.Add("type", sound);

			sound = new SoundNative();
			// The left and right variants reuse the type and miss files with a pan of minus and
			// plus the configured Pan. Only the keys are shown here; the callers that pick them
			// are not part of this class.
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundType"), false), "type_l", -WeatherTypingConfig.Instance.Pan);
			_sounds.Add("type_l", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundType"), false), "type_r", WeatherTypingConfig.Instance.Pan);
			_sounds.Add("type_r", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundMiss"), false), "miss_l", -WeatherTypingConfig.Instance.Pan);
			_sounds.Add("miss_l", sound);

			sound = new SoundNative();
			sound.Create(await soundfolder.GetFile(ResourceManager.Instance.GetString("SoundMiss"), false), "miss_r", WeatherTypingConfig.Instance.Pan);
			_sounds.Add("miss_r", sound);

			WeatherTypingConfig.Instance.InitBackground(true);

			// Start-up state is reset here, and the host is told the game has not started.
			// SendCommand sends only in BattleHost.
			Started = false;
			Synched = false;
			SendCommand("Started false", "");
			WordHistory = new List<string>();
			_history = new History();
			await ReadHistory();
			PlayerID = WeatherTypingConfig.Instance.PlayerID;

			Initialized = true;

			// In Replay, a local client is created without a server, StartP2P only resets state in
			// this mode, and the rule page receives the "replay" parameter from App.Parameters.
			switch (_gamemode)
			{
				case GameMode.None:
					NavigateNext(PageTitle.Instance());
					break;
				case GameMode.Replay:
					Instance.InitP2P(false);
					Instance.StartP2P("localhost", WTClient.PlayerID);

					NavigateNext(PageEditRule.Instance());
					PageEditRule.Instance().SetReplay((App.Current as App).Parameters["replay"], null);
					break;
			}
		}

		/// <summary>
		/// アプリケーションの破棄
		/// </summary>
		protected override async void OnDestroyApp()
		{
			// Closes every client from a copy taken under the lock, because DestroyP2P removes
			// entries from the list. After that it frees the sounds and the message factories, and
			// clears Initialized so OnInitApp can run again.
			LogWriter.Instance.Out("WeatherTypingApplication:OnDestroyApp start", LogWriter.LogLevel.Important);

			// 全通信を終了
			List<P2PClient> clients = new List<P2PClient>();
			lock (this)
			{
				clients.AddRange(_p2pclient);
			}
			foreach (var client in clients)
			{
				Instance.RemoveAllPlayers();
				await EndP2P(client);
				DestroyP2P(client);
			}

			foreach (var sound in _sounds)
			{
				sound.Value.Destroy();
			}
			_sounds.Clear();

			P2PMessageBuilder.ClearFactory();

			Initialized = false;

			LogWriter.Instance.Out("WeatherTypingApplication:OnDestroyApp end", LogWriter.LogLevel.Important);
		}

		/// <summary>
		/// アプリケーションの開始
		/// </summary>
		protected override void OnStartApp()
		{
			LogWriter.Instance.Out("WeatherTypingApplication:OnStartApp start", LogWriter.LogLevel.Important);

			try
			{
				// Frame counters and FPSRate are reset so that SendAction fires on the first frame
				// and replay speed starts unscaled. The Started command carries
				// ErrorAlreadyStarted as its message text.
				_lastframe = -1;
				_frame = 0;
				FPSRate = 1;
				Started = true;
				SendCommand("Started true", ResourceManager.Instance.GetString("ErrorAlreadyStarted"));

				// リプレイ時は入力メソッド、キーシステム変更はできない
				if (GetGameMode() != GameMode.Replay)
				{
					// Both the local player and its PrePlayer get the same input method, key,
					// input and keyboard settings, all looked up by the configured input method.
					// In Replay, OnAddPlayer sets these instead.
					_localplayer.InitInputMethod(
						WeatherTypingConfig.Instance.UserInputMethod
						, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
					_localplayer.PrePlayer.InitInputMethod(
						WeatherTypingConfig.Instance.UserInputMethod
						, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);

					InitKeyMap();
				}

				// CPUがいないなら追加
				if (GetGameMode() == GameMode.CPU)
				{
					// In CPU mode, a missing CPU player is created by sending an add-player
					// message with the CPU ID, which becomes an AddPlayer once it is received. An
					// existing CPU is given the current auto-player and its input method settings.
					var cpu = _players.Where(x => x.Kind == Player.PlayerKind.CPU);
					if (cpu.Count() == 0)
					{
						SendMessage(new P2PMessageAddPlayer()
						{
							PlayerID = PlayerCPU.CPUID,
							PlayerName = "",
							PlayerColor = PlayerCPU.CPUColor,
							Platform = "",
							Version = ApplicationVersion.Instance.GetVersion(),
							Host = WTClient.PlayerID,
						});
					}
					else
					{
						(cpu.First() as PlayerCPU).AutoPlayer = WeatherTypingConfig.Instance.AutoPlayer;
						var autoinputmethod = WeatherTypingConfig.Instance.AutoPlayerInputMethod[WeatherTypingConfig.Instance.AutoPlayer];

						cpu.First().InitInputMethod(
							autoinputmethod
							, WeatherTypingConfig.Instance.AutoPlayerKeyCustom[autoinputmethod]
							, WeatherTypingConfig.Instance.AutoPlayerInputCustom[autoinputmethod]
							, WeatherTypingConfig.Instance.AutoPlayerKeyboard[autoinputmethod]);
					}
				}

				// プレイヤー情報送信 リプレイ時、ギャラリーは送信しない
				if (GetGameMode() != GameMode.Replay && !IsGallery)
				{
					SendPlayerInfo();
				}

				// When a lobby client exists, the local member's data is refreshed with the game
				// version and the local player's color, and the lobby is told the game started.
				if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null)
				{
					var mine = LobbyCS.Instance.ClientInstance.LocalMember;
					LobbyCS.Instance.ClientInstance.Change(GameInfo.Instance.Version.ToString(), mine.Name, mine.Name, LobbyConfig.Instance.PlayerPassword, _localplayer.PlayerColor, mine.Status, mine.Info, mine.Link);
					LobbyCS.Instance.ClientInstance.GameStart();
				}
			}
			catch (Exception e)
			{
				// Any exception during start is shown to the user, not rethrown, so the start log
				// line below still runs.
				OnError(e.Message);
			}

			LogWriter.Instance.Out("WeatherTypingApplication:OnStartApp end", LogWriter.LogLevel.Important);
		}

		/// <summary>
		/// アプリケーションの停止
		/// </summary>
		protected override void OnStopApp()
		{
			LogWriter.Instance.Out("WeatherTypingApplication:OnStopApp start", LogWriter.LogLevel.Important);

			// Tells the lobby the game is over and destroys the local player's current state. The
			// remaining players' states are left as they are.
			if (LobbyCS.Instance?.ClientInstance != null)
			{
				LobbyCS.Instance.ClientInstance.GameOver();
			}

			if (_localplayer != null && _localplayer.GetState() != null)
			{
				_localplayer.GetState().Destroy(_localplayer);
			}

			Started = false;
			Synched = false;
			SendCommand("Started false", "");

			LogWriter.Instance.Out("WeatherTypingApplication:OnStopApp end", LogWriter.LogLevel.Important);
		}

		/// <summary>
		/// Peers receive a cancel message for the local player, which OnPlayerCancel handles on
		/// their side.
		/// </summary>
		protected override void OnCancelApp()
		{
			if (_localplayer != null)
			{
				SendMessage(new P2PMessageCancel { PlayerID = _localplayer.ID });
			}
		}

		/// <summary>
		/// ゲーム開始
		/// </summary>
		protected async Task GameStart()
		{
			// Saves config, clears player info and word history, requests the first word, and puts
			// every player into the countdown state. Synched marks that the match really began,
			// and Toggle returns replay speed to normal.
			await UpdateConfig();

			ResetAllPlayers();
			WordHistory.Clear(); 
			await InitWord(true);

			PageEditRule.Instance().OnHide();

			foreach (Player player in _players)
			{
				ChangeState(player, GameStateCount.Instance);
			}

			Synched = true;
			Toggle = 0;
		}

		/// <summary>
		/// カウントオーバー: PageCount's count-down has ended; the players go on to the words.
		/// </summary>
		public void CountOver()
		{
			// Walks a snapshot of the players so the loop is not disturbed if the collection
			// changes during a state change.
			foreach (Player player in _players.ToList())
			{
				ChangeState(player, GameStateGame.Instance);
			}
		}

		/// <summary>
		/// ゲーム終了
		/// </summary>
		/// <param name="outputHistory">履歴を出力するか</param>
		public async void GameOver(bool outputHistory)
		{
			// The result page is shown before End so it appears at once. With outputHistory, the
			// history item receives the word list, the replay file name and a history save. The
			// players are then reset to no state while staying connected, any held Shift is
			// released, and config is saved.
			HistoryItem history;
			if (outputHistory)
			{
				history = OutputHistory();
			}
			else
			{
				history = new HistoryItem();
			}
			NavigateNext(PageResult.Instance(history));

			await End();

			if (outputHistory)
			{
				history.WordHistory = Instance.WordHistory;
				history.Replay = await WriteReplay(history.Check);
				await WriteHistory();
			}

			Reset(false);

			ResetKey();

			await UpdateConfig();
		}

		// メソッド ###################################################################################################

		/// <summary>
		/// 実行処理
		/// </summary>
		/// <param name="frames">スキップした描画不要フレーム数 描画不要フレームであっても正確な処理をさせる。</param>
		protected override async Task Exec(int frames)
		{
			// The whole frame runs on the UI thread. The TaskCompletionSource, completed in the
			// finally block, makes the caller's await last until the frame ends, whether it
			// returns early or throws.
			var tcs = new TaskCompletionSource<bool>();

			UIDispatcher.UIDispatch(async () =>
			{
				try
				{
					// In Replay, recorded messages due by now are delivered first. When
					// ProcReplayCommand reports the end, the word is closed and the game is over.
					if (GetGameMode() == GameMode.Replay)
					{
						if (!ProcReplayCommand())
						{
							await InitWord(false);
							GameOver(true);
						}
					}

					// While the local player waits for a word, the frame only tries to take the
					// word and keeps processing input. It returns before actions are sent or
					// players are run, so no game time passes until the word is applied.
					if (_localplayer != null && _localplayer.GetState() is GameStateGame game)
					{
						if (game.IsWaiting)
						{
							ReceiveWord();
							if (game.IsWaiting)
							{
								InputKey();
								ProcExecCommand();
								PreExecLocalPlayer();
								return;
							}
						}
					}

					if (_localplayer == null)
					{
						return;
					}

					InputKey();
					// A player in the game state whose minimum display time has passed gets
					// WaitTime cleared.
					foreach (Player player in _players)
					{
						if (player.GetState() == GameStateGame.Instance && !InWaitTime(player))
						{
							if (player.WaitTime)
							{
								player.WaitTime = false;
							}
						}
					}

					ProcExecCommand();
					// The version decides whether the PrePlayer is run before or after actions are
					// sent. The plugin style runs it here, before sending; the older style runs it
					// after the sync check.
					if (VersionWeatherTyping.InstanceApp.IMPlugin())
					{
						// Version5.1.0以上
						PreExecLocalPlayer();
					}

					if (VersionWeatherTyping.InstanceApp.EnableGallery())
					{
						// 事前情報送信
						SendPreAction();
					}

					// Actions are sent at most once per frame number, so a frame that later stops
					// for lack of sync does not send a second time.
					if (_lastframe < _frame)
					{
						// 情報送信
						SendAction();
						_lastframe = _frame;
					}

					if (_localplayer == null)
					{
						return;
					}

					// 双方のデータが揃っているか
					bool sync = true;
					// Lockstep check: every player except a remote gallery must already have an
					// action queued for this frame. Otherwise nothing is executed, which keeps all
					// peers applying the same frames in the same order.
					foreach (Player player in _players)
					{
						if (player.IsGallery && !(player is PlayerLocal))
						{
							continue;
						}

						if (!player.HasAction())
						{
							sync = false;
						}
					}

					if (!VersionWeatherTyping.InstanceApp.IMPlugin())
					{
						// Version5.0.0
						PreExecLocalPlayer();
					}

					if (!sync)
					{
						return;
					}

					// ゲーム開始
					if (_localplayer.GetState() == null)
					{
						if (_players.Count(x => !x.IsGallery) == 0)
						{
							BackPrev();
							return;
						}

						LogWriter.Instance.Out("Application: sync", LogWriter.LogLevel.Important);

						foreach (Player player in _players)
						{
							player.FrameTime = CurrentTime;
						}

						// プレイヤーレベル判定
						SetPlayerLevel();

						// プレイヤー情報送信 リプレイ時、ギャラリーは送信しない
						if (GetGameMode() != GameMode.Replay && !IsGallery)
						{
							SendPlayerInfo();
						}

						await GameStart();

						if (!VersionWeatherTyping.InstanceApp.EnableRuleV4() && GetGameMode() != GameMode.Replay)
						{
							SendGameInfo();
						}
					}

					LogWriter.Instance.Out("Application: Frame[" + _frame + "] start", LogWriter.LogLevel.Debug);

					// プレイヤーの処理
					bool nextword = false;
					Dictionary<Player, bool> dicretired = new Dictionary<Player, bool>();
					Dictionary<Player, bool> dicpenalty = new Dictionary<Player, bool>();
					Dictionary<Player, bool> dictimeover = new Dictionary<Player, bool>();
					bool firstflag = true;
					// Only the first non-gallery player in _players order, which is ID order, runs
					// with first set to true. Gallery players always run with false.
					foreach (Player player in _players)
					{
						if (player.IsGallery && !(player is PlayerLocal))
						{
							continue;
						}

						int cnt = player.Frame;
						LogWriter.Instance.Out(_localplayer.Name + ":Player[" + player.Name + "] Frame[" + cnt + "] start", LogWriter.LogLevel.Debug);

						bool next = false;
						bool end = false;
						bool penalty = false;
						bool remove = false;
						if (player.IsGallery)
						{
							ExecPlayer(false, player, ref next, ref end, ref penalty, ref remove);
						}
						else
						{
							ExecPlayer(firstflag, player, ref next, ref end, ref penalty, ref remove);
							firstflag = false;
						}

						if (next)
						{
							// In a replay with ReplayLocal, the local player finishing a word does
							// not move everyone on; only the recorded players do.
							if (GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal || player != _localplayer)
							{
								nextword = true;
							}
						}
						if (end)
						{
							dicretired.Add(player, true);
						}
						if (penalty)
						{
							dicpenalty.Add(player, true);
						}
						if (remove)
						{
							dictimeover.Add(player, true);
						}
					}
					
					// Removal, retirement and penalty flags are applied in separate passes after
					// every player has run. This keeps all players in this frame evaluated against
					// the same state. DestroyPlayer changes _players, so removal walks a copy.
					foreach (Player player in _players.ToList())
					{
						if (dictimeover.ContainsKey(player))
						{
							DestroyPlayer(player.ID, true);
						}
					}

					foreach (Player player in _players)
					{
						if (dicretired.ContainsKey(player))
						{
							player.IsRetired = true;
						}
					}

					foreach (Player player in _players)
					{
						if (dicpenalty.ContainsKey(player))
						{
							player.IsPenalty = true;
						}
					}

					// 終了判定
					bool endgame =true;
					bool endlocal = true;
					// endgame stays true only if every non-gallery player, leaving out the local
					// one in a local replay, has retired or been penalised. endlocal stays true
					// only if every non-gallery player is penalised. Example: two players, both
					// penalised, gives endlocal, so the next word starts even though neither
					// finished.
					foreach (Player player in _players)
					{
						if (!player.IsRetired && !player.IsPenalty)
						{
							if (!(GetGameMode() == GameMode.Replay && WeatherTypingConfig.Instance.ReplayLocal && player == _localplayer))
							{
								if (!player.IsGallery)
								{
									endgame = false;
								}
							}
						}
						if (!player.IsPenalty && !player.IsGallery)
						{
							endlocal = false;
						}
						// A local retirement makes a gallery session leave at once. In a normal
						// game, every CPU player is marked retired as well.
						if (_localplayer.IsRetired)
						{
							if (this.IsGallery)
							{
								BackPrev();
								return;
							}
							foreach (var player2 in _players)
							{
								if (player2.Kind == Player.PlayerKind.CPU)
								{
									player2.IsRetired = true;
								}
							}
						}
					}

					if (endlocal)
					{
						nextword = true;
					}

					if (endgame)
					{
						// 全員がリタイヤしているならリザルト画面へ
						await InitWord(false);
						GameOver(true);
					}
					else if (nextword)
					{
						// Reaching the rule's word count ends the game. Example: Words is 10, so a
						// player whose Point reaches 10 ends it once this word closes. The Finish
						// delay then runs before the results; otherwise the next word is requested
						// and the Interval delay runs.
						bool end = false;
						foreach (Player player in _players)
						{
							if (player.Point >= WeatherTypingConfig.Instance.RuleHost.Words)
							{
								if (GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal || player != _localplayer)
								{
									end = true;
								}
							}
							player.EndWord();
						}

						// 正解音
						if (end)
						{
							PlaySound("ok");

							await InitWord(false);

							await Task.Delay(WeatherTypingConfig.Instance.Finish);
							GameOver(true);
						}
						else
						{
							PlaySound("ok");

							await InitWord(true);

							await Task.Delay(WeatherTypingConfig.Instance.Interval);
						}

						// Retirement lasts only for the current word; it is cleared once the next
						// word has been handled.
						foreach (Player player in _players)
						{
							if (player.IsRetired)
							{
								player.IsRetired = false;
							}
						}
					}

					LogWriter.Instance.Out("Application: Frame[" + _frame + "] end", LogWriter.LogLevel.Debug);

					_frame++;
				}
				catch (Exception e)
				{
					LogWriter.Instance.Out("Application: Error[" + e.Message + "]", LogWriter.LogLevel.Error);
					LogWriter.Instance.StackTrace(e, LogWriter.LogLevel.Error);
					OnError(e.Message);
					GameOver(true);
				}
				finally
				{
					tcs.SetResult(true);
				}
			});

			await tcs.Task;
		}

		// メソッド ###################################################################################################

		/// <summary>
		/// 入力コマンドの実行処理
		/// </summary>
		private void ProcExecCommand()
		{
			// Moves the queued raw input into the local PrePlayer's action list. Clicks are kept
			// only if the current state's OnTouch turns them into something other than nothing.
			// Older versions without the plugin also feed the command straight to the local
			// player, and the queue is emptied afterwards.
			foreach (InputCommand action in _actions)
			{
				// ローカルプレイヤーの入力だったら実行する
				if (action.Type == InputCommand.CommandType.key)
				{
					var key = new List<ExecCommand>();
					key.Add(new ExecCommand(action.Item, action.Key, action.Result));

					if (!VersionWeatherTyping.InstanceApp.IMPlugin())
					{
						// Version5.0.0廃止
						_localplayer.InputCommand(new ExecCommand(action.Item, action.Key, action.Result));
					}
					_localplayer.PrePlayer.AddActions(key);
				}
				else if (action.Type == InputCommand.CommandType.click)
				{
					if (_localplayer.GetState().OnTouch(action.Item).Type != CommandItem.Kind.nothing)
					{
						var key = new List<ExecCommand>();
						key.Add(new ExecCommand(action.Item, action.Key, action.Result));

						if (!VersionWeatherTyping.InstanceApp.IMPlugin())
						{
							// Version5.0.0廃止
							_localplayer.InputCommand(new ExecCommand(action.Item, action.Key, action.Result));
						}
						_localplayer.PrePlayer.AddActions(key);
					}
				}
			}
			_actions.Clear();
		}

		/// <summary>
		/// ローカルプレイヤーの入力のフィルタ変換を行う
		/// </summary>
		private void PreExecLocalPlayer()
		{
			// Drains every pending PrePlayer action. They are acted on only in the game state; in
			// any other state they are discarded.
			List<ExecCommand> actions = new List<ExecCommand>();
			while (_localplayer.PrePlayer.HasAction())
			{
				_localplayer.PrePlayer.GetActions(actions);
			}
			if (_localplayer.GetState() == GameStateGame.Instance)
			{
				foreach (var action in actions)
				{
					CommandItem.Result result = CommandItem.Result.None;
					if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null && LobbyCS.Instance.ClientInstance.IsLogin())
					{
						// While logged into the lobby, the chat-open key, and every key while chat
						// is open, goes to the chat input and never reaches the word.
						if (action.Key == LobbyConfig.Instance.ChatOpenKey || GameStateGame.Instance.IsChat)
						{
							GameStateGame.Instance.InputChat(action.Key);
							continue;
						}
					}

					if (_localplayer.StartTime == 0)
					{
						_localplayer.StartTime = CurrentTime;
					}
					// Nothing is judged once the local player has retired, been penalised, or
					// already completed the word in the PrePlayer. The first action of a word
					// stamps StartTime.
					if (!_localplayer.IsRetired && !_localplayer.IsPenalty && !_localplayer.PrePlayer.IsAccept())
					{
						if (action.Type != CommandItem.Kind.key)
						{
							if (VersionWeatherTyping.InstanceApp.IMPlugin())
							{
								_localplayer.InputCommand(new ExecCommand(action.Type, 0, CommandItem.Result.None));
							}
						}
						else if (action.Key == Common.IO.KeyCode.Escape)
						{
							if (VersionWeatherTyping.InstanceApp.IMPlugin())
							{
								_localplayer.InputCommand(new ExecCommand(action.Type, action.Key, CommandItem.Result.End));
							}
						}
						else
						{
							// A true result from PrePlayer.Input means the key fit the word:
							// Accept when the word is now complete, which also stamps EndTime,
							// otherwise Ok. A false result becomes Miss. Sounds play here only in
							// Emulation keyboard mode.
							if (_localplayer.PrePlayer.Input(action.Key, CommandItem.Result.None))
							{
								if (_localplayer.PrePlayer.IsAccept())
								{
									result = CommandItem.Result.Accept;
									_localplayer.EndTime = CurrentTime;
								}
								else
								{
									result = CommandItem.Result.Ok;
								}
								if (DependencyService.Get<IKeyboard>().KeyboardMode == KeyboardMode.Emulation)
								{
									PlaySound("type");
								}
							}
							else
							{
								if (action.Type != CommandItem.Kind.key)
								{
									result = CommandItem.Result.None;
								}
								else if (action.Key == Common.IO.KeyCode.Escape)
								{
									result = CommandItem.Result.End;
								}
								else if (!_localplayer.PrePlayer.IsAccept())
								{
									if (DependencyService.Get<IKeyboard>().KeyboardMode == KeyboardMode.Emulation)
									{
										PlaySound("miss");
									}
									result = CommandItem.Result.Miss;
								}
							}
							_localplayer.UpdateDisplayString();

							if (VersionWeatherTyping.InstanceApp.IMPlugin())
							{
								_localplayer.InputCommand(new ExecCommand(CommandItem.Kind.key, action.Key, result));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// ゲームプレーヤの実行処理
		/// </summary>
		/// <param name="first">プレーヤループの最初フラグ</param>
		/// <param name="player">プレーヤオブジェクト</param>
		/// <param name="nextword">カウントアップフラグ</param>
		private void ExecPlayer(bool first, Player player, ref bool nextword, ref bool end, ref bool penalty, ref bool remove)
		{
			// Applies one player's queued actions to that player's current state. Keys go through
			// OnKey, which can set nextword, penalty and remove. Other commands go through
			// OnCommand, which can set end and remove. Only nextword is reset here, so callers
			// must start the other flags as false.
			nextword = false;

			List<ExecCommand> actions = new List<ExecCommand>();
			player.GetActions(actions);
			foreach (ExecCommand action in actions)
			{
				if (action.Type == CommandItem.Kind.key)
				{
					// 処理の反映
					ExecCommand result = player.GetState().OnKey(first, player, action.Key, action.Result, ref nextword, ref penalty, ref remove);
					if (result.Type != CommandItem.Kind.nothing)
					{
						var keys = new List<ExecCommand>();
						keys.Add(result);

						// Results for the local player are echoed into both the player and its
						// PrePlayer, so the judged input and the displayed state move together.
						if (player.Kind == Player.PlayerKind.Local)
						{
							_localplayer.InputCommand(result);
							_localplayer.PrePlayer.AddActions(keys);
						}
					}
				}
				else
				{
					// 処理の反映
					ExecCommand result = player.GetState().OnCommand(player, action.Type, ref end, ref remove);
					if (result.Type != CommandItem.Kind.nothing)
					{
						var keys = new List<ExecCommand>();
						keys.Add(result);

						if (player.Kind == Player.PlayerKind.Local)
						{
							_localplayer.InputCommand(result);
							_localplayer.PrePlayer.AddActions(keys);
						}
					}
				}
			}
		}

		private bool ProcReplayCommand()
		{
			// Returns false when the replay is over: all recorded messages are used and at least
			// one remote player has no action left, or the local player retired. Until then it
			// returns true.
			if (_messageholder.IsEnd)
			{
				if (_players.Count(x => x is PlayerRemote && x.HasAction()) == _players.Count(x => x is PlayerRemote))
				{
					return true;
				}
				// リプレイ終了
				return false;
			}
			else
			{
				// ローカルプレイヤー追加
				if (_localplayer == null)
				{
					// The local player in a replay gets a fresh random ID, so it is added as Local
					// rather than matching a recorded player. The replay clocks also start here.
					WTClient.PlayerID = System.Guid.NewGuid().ToString();
					OnAddPlayer(new P2PMessageAddPlayer()
					{
						PlayerID = WTClient.PlayerID,
						PlayerName = WeatherTypingConfig.Instance.PlayerName,
						PlayerColor = WeatherTypingConfig.Instance.PlayerColor,
						Version = ApplicationVersion.Instance.GetVersion(),
						Host = WTClient.PlayerID,
					});
					InitKeyMap();

					_lasttime = CurrentTime;
					_currenttime = 0;
					_currenttimes.Clear();
				}

				if (_localplayer != null && _localplayer.IsRetired)
				{
					return false;
				}

				// Elapsed real time is scaled by FPSRate. Example: 20 ms becomes 100 ms at 5 and 4
				// ms at -5, while 0 leaves it unchanged.
				long currenttime = CurrentTime;
				long delta = currenttime - _lasttime;
				if (FPSRate > 0)
				{
					delta *= FPSRate;
				}
				else if (FPSRate < 0)
				{
					delta /= -FPSRate;
				}
				_currenttime += delta;
				_lasttime = currenttime;

				// メッセージの受信
				do
				{
					var message = _messageholder.Current();
					if (message == null)
					{
						break;
					}

					if (message is P2PMessageAction)
					{
						var action = message as P2PMessageAction;
						if (!_currenttimes.ContainsKey(message.PlayerID))
						{
							_currenttimes.Add(message.PlayerID, 0);
							action.TimeDelta = 0;
						}
						if (_currenttime < _currenttimes[message.PlayerID] + action.TimeDelta || _frame < action.Frame)
						{
							break;
						}
						_currenttimes[message.PlayerID] += action.TimeDelta;

					}
					else if (_players.Count(x => x.HasAction()) == _players.Count())
					{
						break;
					}
					OnReceive(message);
					_messageholder.Next();
				} while (!_messageholder.IsEnd);
			}

			return true;
		}

		/// <summary>
		/// ゲーム状態の移行
		/// </summary>
		/// <param name="player">プレーヤオブジェクト</param>
		/// <param name="gamestate">移行先ゲームステート</param>
		public void ChangeState(Player player, GameState gamestate)
		{
			// Destroys the old state and initialises the new one, for the player and, for the
			// local player, for its PrePlayer too. A null state just leaves the player without
			// one. The page changes only for the local player and only when the state actually
			// differs.
			GameState prevstate = player.GetState();
			GameState currentstate = gamestate;
			if (player.GetState() != null)
			{
				player.GetState().Destroy(player);
			}
			if (gamestate != null)
			{
				gamestate.Init(player);
			}
			player.ChangeMode(gamestate);

			if (player == _localplayer)
			{
				if (_localplayer.PrePlayer.GetState() != null)
				{
					_localplayer.PrePlayer.GetState().Destroy(_localplayer.PrePlayer);
				}
				if (gamestate != null)
				{
					gamestate.Init(_localplayer.PrePlayer);
				}

				if (gamestate != null && prevstate != currentstate)
				{
					UIDispatcher.UIDispatch(() =>
					{
						_navigator.NavigateNext(gamestate.GeneratePage());
					});
				}
			}

			// Entering the game state restarts the word's display-time clock that InWaitTime uses.
			if (gamestate == GameStateGame.Instance)
			{
				_wordstart = CurrentTime;
			}
		}

		/// <summary>
		/// ページ遷移
		/// </summary>
		/// <param name="page">遷移先ページオブジェクト</param>
		public void NavigateNext(Page page)
		{
			// Does nothing until SetNavigator has supplied a navigator.
			if (_navigator != null)
			{
				_navigator.NavigateNext(page);
			}
		}

		/// <summary>
		/// ページBACK遷移
		/// </summary>
		/// <param name="page">遷移先ページオブジェクト</param>
		public void NavigateBack(Page page)
		{
			if (_navigator != null)
			{
				_navigator.NavigateBack(page);
			}
		}

		/// <summary>
		/// 直前のページへ遷移
		/// </summary>
		public async void BackPrev()
		{
			// Fire-and-forget wrapper for callers that cannot await, such as the frame loop.
			await BackPrevAsync();
		}

		public async Task BackPrevAsync()
		{
			// During a game, a version that cannot cancel shows ErrorCantCancel and stays.
			// Otherwise the game ends and is cancelled. If the players had not synced yet, it
			// stops there, keeping the players and the page.
			if (Started)
			{
				bool synched = Synched;

				if (!VersionWeatherTyping.InstanceApp.EnableCancelWait())
				{
					OnError(ResourceManager.Instance.GetString("ErrorCantCancel"));
					return;
				}
				await End();
				Cancel();
				if (!synched)
				{
					return;
				}
			}
			// Players are removed before Reset, so Reset has no players to return to the waiting
			// state.
			RemoveAllPlayers();

			Reset(true);

			Page prev = null;
			// The page to go back to depends on context. A replay returns to the ranking page. A
			// lobby session closes the P2P link, leaves the room in any mode but Single, and only
			// a lobby host returns to the chat page; other lobby members are not navigated.
			// Without a lobby it goes to the title page.
			if (GetGameMode() == GameMode.Replay)
			{
				prev = PageRanking.Instance();
			}
			else if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null && LobbyCS.Instance.ClientInstance.IsLogin())
			{
				RemoveAllPlayers();
				await EndP2P(WTClient);
				DestroyP2P(WTClient);

				// Single以外の時は強制退室
				if (GetGameMode() != GameMode.Single)
				{
					PageChat.Instance().OnCancel(null);
				}

				if (LobbyCS.Instance.Connection == ConnectionID.Host)
				{
					prev = PageChat.Instance();
				}
			}
			else
			{
				prev = PageTitle.Instance();
			}

			SetGameMode(GameMode.None);
			if (prev != null)
			{
				NavigateBack(prev);
			}
		}

		/// <summary>
		/// 履歴の読み込み
		/// </summary>
		public async Task ReadHistory()
		{
			// Marks the history as read after a successful read, or when no history file exists
			// yet. After an IOException it stays unread, and WriteHistory then refuses to write,
			// so the file is not overwritten with a partial history.
			_history.Clear();

			try
			{
				File file = await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("HistoryName"), false);
				if (file == null)
				{
					_readed = true;
					return;
				}
				var reader = await new HistoryReaderFactory().CreateHistoryReader(file);
				await reader.Read(_history, file);
				_readed = true;
			}
			catch (IOException e)
			{
				LogWriter.Instance.Out("Application: Read history failed [" + e.Message + "]", LogWriter.LogLevel.Error);
			}
		}

		/// <summary>
		/// 履歴の取得
		/// </summary>
		/// <returns></returns>
		public History GetHistory()
		{
			return _history;
		}

		/// <summary>
		/// 履歴の書き込み
		/// </summary>
		public async Task WriteHistory()
		{
			// Replays and gallery sessions never write history.
			if (GetGameMode() == GameMode.Replay || IsGallery)
			{
				return;
			}

			if (!_readed)
			{
				LogWriter.Instance.Out("Application: Not read history so cancel writing.", LogWriter.LogLevel.Error);
				return;
			}
			LogWriter.Instance.Out("Application: Write history begin", LogWriter.LogLevel.Important);

			bool success = false;
			// Up to five attempts, 100 ms apart. Each writes a temporary file, deletes the
			// existing history and renames the temporary file into its place. Only IOException and
			// UnauthorizedAccessException are retried; if all attempts fail, ErrorScoreSave is
			// shown.
			for (int i = 0; i < 5; i++)
			{
				try
				{
					File fileTmp = await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("HistoryName") + ".tmp", true);
					var writer = new HistoryWriterFactory().CreateHistoryWriter(fileTmp);
					await writer.Write(_history, fileTmp);

					File fileOrg = await PathManager.GetWriteFolder().GetFile(ResourceManager.Instance.GetString("HistoryName"), false);
					if (fileOrg != null)
					{
						await fileOrg.Delete();
					}
					await fileTmp.Rename(ResourceManager.Instance.GetString("HistoryName"));
					LogWriter.Instance.Out("Application: Write history end", LogWriter.LogLevel.Important);
					success = true;
					break;
				}
				catch (IOException e)
				{
					LogWriter.Instance.Out("Application: Write history failed [" + e.Message + "]", LogWriter.LogLevel.Error);
					await Task.Delay(100);
				}
				catch (UnauthorizedAccessException e)
				{
					LogWriter.Instance.Out("Application: Write history failed [" + e.Message + "]", LogWriter.LogLevel.Error);
					await Task.Delay(100);
				}
			}

			if (!success)
			{
				OnError(ResourceManager.Instance.GetString("ErrorScoreSave"));
			}
		}

		/// <summary>
		/// 履歴の出力
		/// </summary>
		public HistoryItem OutputHistory()
		{
			// Builds a result record with one score per player, in _players order, gallery players
			// included.
			HistoryItem item = new HistoryItem();

			item.Version = VersionWeatherTyping.InstanceApp.GetVersion();

			item.WordAuthor = WeatherTypingConfig.Instance.RuleHost.WordAuthor;
			item.WordLanguage = WeatherTypingConfig.Instance.RuleHost.WordLanguage;
			item.WordName = WeatherTypingConfig.Instance.RuleHost.WordName;
			item.Date = DateTime.Now;
			item.DateLocal = item.Date;
			item.Words = WeatherTypingConfig.Instance.RuleHost.Words;
			item.Platform = DeviceHelper.IsPhone() ? "Windows Phone" : "Windows";

			foreach (Player player in _players)
			{
				HistoryItem.PlayerScore score = new HistoryItem.PlayerScore();
				item.PlayerScores.Add(score);

				score.Player = player;
				score.IsGallery = player.IsGallery;
				score.PlayerType = player.GetKindName();
				score.Name = player.Name;
				score.Color = player.PlayerColor;

				double speedd = 0;
				if (player.TotalTime != 0)
				{
					// Speed is inputs per minute times SPEED_ADJUST. Example: 300 inputs over
					// 60000 ms give 300 before the adjustment, and a TotalTime of 0 gives 0.
					speedd = 60000d * player.TotalInput / player.TotalTime;
					speedd *= History.SPEED_ADJUST;
				}

				score.Speed = (int)speedd;
				score.SpeedD = speedd;
				score.SpeedHistory = new List<int?>(player.SpeedHistory);

				double accuracyd = 0;
				if (player.TotalInput + player.TotalMiss != 0)
				{
					// Accuracy is the share of correct inputs as a percentage. Example: 95 correct
					// and 5 misses give 95.0, and no inputs at all give 0.
					accuracyd = 100.0 * player.TotalInput / (player.TotalInput + player.TotalMiss);
				}
				score.Accuracy = (int)accuracyd;
				score.AccuracyD = accuracyd;
				score.AccuracyHistory = new List<int?>(player.AccuracyHistory);
				score.Complete = player.Complete;
				score.CompleteHistory = new List<int>(player.CompleteHistory);
				score.InputMethodName = player.CurrentInputMethod.Name;
				score.InputMethodAuthor = player.CurrentInputMethod.Author;
				score.InputMethodVersion = player.CurrentInputMethod.Version;
				score.InputMethodWeight = player.CurrentInputMethod.Weight;
				score.Languages = player.WordLanguages;
			}

			try
			{
				// Only a real non-gallery game inserts the item into the history. Replays and
				// galleries only calculate its values. An IOException here is logged and the item
				// is still returned.
				if (GetGameMode() != GameMode.Replay && !IsGallery)
				{
					_history.Calc(item, true);
					_history.Insert(item, true);
				}
				else
				{
					_history.Calc(item, false);
				}
			}
			catch (IOException e)
			{
				LogWriter.Instance.Out("Application: Write history failed [" + e.Message, LogWriter.LogLevel.Error);
			}

			return item;
		}

		/// <summary>
		/// リプレイの読み込み
		/// </summary>
		/// <param name="filename">リプレイファイル名</param>
		/// <returns>実行スレッドの結果（利用しない）</returns>
		public async Task<string> ReadReplay(string filename)
		{
			// The content comes from _messageholder.Read. Any failure, a missing file included, is
			// rethrown as one Exception whose message starts with the ErrorReplayOpen text.
			try
			{
				File file = null;
				Folder foldertmp = null;

				// A name containing a folder separator is opened from its own folder; otherwise it
				// is looked up in the replay folder.
				if (filename.Contains(Path.DirectorySeparatorChar))
				{
					foldertmp = new Folder(Path.GetDirectoryName(filename));
				}
				else
				{
					foldertmp = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false);
				}
				filename = Path.GetFileName(filename);

				file = await foldertmp.GetFile(filename, false);
				if (file == null)
				{
					throw new FileNotFoundException();
				}

				return await _messageholder.Read(file);

			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("Application: Can't open replay[" + filename + " [" + e.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen") + "[" + e.Message + "]");
			}
		}

		/// <summary>
		/// リプレイに使用するプレーヤとアイテム配列の書き込み
		/// </summary>
		/// <param name="checkCode"></param>
		protected async Task<string> WriteReplay(string checkCode)
		{
			// Returns the saved file name, or null when nothing is saved: in a replay, in a
			// gallery, with replay saving off, with no messages recorded, or after an IOException
			// while writing.
			if (GetGameMode() == GameMode.Replay || IsGallery)
			{
				return null;
			}

			if (!WeatherTypingConfig.Instance.IsSaveReplay || _messageholder.Size == 0)
			{
				return null;
			}

			// ファイル名の生成
			DateTime dt = DateTime.Now;
			// The name is the current local time as a four-digit year, then two-digit month, day,
			// hour, minute and second, then three-digit milliseconds, followed by the ReplayExt
			// extension.
			string filename = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}{6:D3}.{7}"
				, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, ResourceManager.Instance.GetString("ReplayExt"));

			File file = await (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), true)).GetFile(filename, true);

			try
			{
				await _messageholder.Write(file, checkCode);

				return filename;
			}
			catch (IOException e)
			{
				LogWriter.Instance.Out("Application: Can't open replay[" + filename + "] [" + e.Message + "]", LogWriter.LogLevel.Error);
				return null;
			}
		}

		/// <summary>
		/// エコーバックのためシステムを初期化する
		/// </summary>
		public void Reset(bool end)
		{
			// 強制的にルールは無くす
			WeatherTypingConfig.Instance.RuleHost = new Rule();
			// Clearing the shut-up flag and RuleHost lets the rule screen be edited again. The
			// host also tells its peers with the ShutUp false command.
			IsShutUp = false;

			// After a normal game with end false, outside Replay, the player collection is passed
			// to _messageholder.Clear; for a full reset or a replay, null is passed.
			IEnumerable<Player> players = null;
			if (!end)
			{
				if (GetGameMode() != GameMode.Replay)
				{
					players = _players;
				}
			}

			_messageholder.Clear(players);

			SendCommand("ShutUp false", "");

			// The players leave their game and wait again, so that the next Start syncs anew.
			foreach (Player player in _players)
			{
				player.ResetInputMethod();
				ChangeState(player, null);
				player.IsWaiting = false;
			}
		}

		/// <summary>
		/// プレーヤを追加する
		/// </summary>
		/// <param name="id">プレーヤID</param>
		/// <param name="name">プレーヤ名</param>
		/// <param name="playerColor">プレーヤ色</param>
		/// <param name="kind">プレーヤ種別</param>
		/// <param name="isGallery">ギャラリーか</param>
		/// <param name="platform">プラットフォーム</param>
		/// <returns>呼び出し側で取得できないのでここで取得する</returns>
		private Player AddPlayer(string id, string name, Common.Primitive.Color playerColor, Player.PlayerKind kind, bool isGallery, string platform)
		{
			// Builds a player of the given kind. A CPU player gets the configured auto-player. The
			// new player is then inserted in ID order, registered for words, and the word-choice
			// order is restarted.
			PreChangePlayer?.Invoke();

			// 引数から生成
			Player player = null;
			if (kind == Player.PlayerKind.Local)
			{
				player = new PlayerLocal();
			}
			else if (kind == Player.PlayerKind.Remote)
			{
				player = new PlayerRemote();
			}
			else if (kind == Player.PlayerKind.CPU)
			{
				player = new PlayerCPU();
				(player as PlayerCPU).AutoPlayer = WeatherTypingConfig.Instance.AutoPlayer;
			}
			player.ID = id;
			player.Name = name;
			player.PlayerColor = playerColor;
			player.Platform = platform;

			// IDで整列されるように追加
			int index = _players.Count(x => x.ID.CompareTo(id) < 0);
			_players.Insert(index, player);

			LogWriter.Instance.Out("Application: Player[" + name + "]:" + id + " added", LogWriter.LogLevel.Important);

			// ローカルプレイヤーの設定
			if (kind == Player.PlayerKind.Local)
			{
				SetLocalPlayer(player as PlayerLocal);
			}
			if (isGallery)
			{
				player.IsGallery = true;
			}

			// ワード送信リストの作成
			_receiveword[player] = null;

			// 順番の初期化
			_wordchoice = _players.GetEnumerator();

			PostChangePlayer?.Invoke();

			// When the host reaches MaxPlayer counted players, peers get PlayerLimit true with the
			// ErrorPlayerLimit text. GetPlayers leaves gallery players out of this count.
			if (GetGameMode() == GameMode.BattleHost && GetPlayers().Count() == WeatherTypingConfig.Instance.MaxPlayer)
			{
				SendCommand("PlayerLimit true", ResourceManager.Instance.GetString("ErrorPlayerLimit"));
			}

			return player;
		}

		/// <summary>
		/// プレーヤを削除する
		/// </summary>
		/// <param name="id">プレーヤID</param>
		/// <param name="disconnectIfHost">プレーヤが抜けたときにホストの時通信切断するか</param>
		public async void DestroyPlayer(string id, bool disconnectIfHost)
		{
			// Removes the first player with this ID, after destroying its state and clearing its
			// pending word. Removing the local player leaves _localplayer null. An unknown ID
			// changes nothing apart from the callbacks and the limit check.
			PreChangePlayer?.Invoke();

			foreach (Player player in _players)
			{
				if (player.ID == id)
				{
					LogWriter.Instance.Out("Application: Player[" + player.Name + ":" + id + "] deleted", LogWriter.LogLevel.Important);

					if (player.GetState() != null)
					{
						player.GetState().Destroy(player);
					}
					if (player == _localplayer)
					{
						_localplayer = null;
					}

					// ワード送信リストの削除
					_receiveword[player] = null;

					lock (this)
					{
						_players.Remove(player);
					}
					// With disconnectIfHost, losing a remote host while the lobby connection is
					// Host shows ErrorDisconnect and leaves the game.
					if (disconnectIfHost)
					{
						if (player.IsHost && !(player is PlayerLocal) && LobbyCS.Instance?.Connection == ConnectionID.Host)
						{
							OnError(ResourceManager.Instance.GetString("ErrorDisconnect"));
							await BackPrevAsync();
						}
					}

					break;
				}
			}

			// 順番の再設定
			if (_wordchoiceInit)
			{
				_wordchoice = _players.GetEnumerator();
			}

			PostChangePlayer?.Invoke();

			// Drops the limit once the counted players fall to exactly one below MaxPlayer, which
			// mirrors the check in AddPlayer.
			if (GetGameMode() == GameMode.BattleHost)
			{
				if (GetPlayers().Count() == (WeatherTypingConfig.Instance.MaxPlayer - 1))
				{
					SendCommand("PlayerLimit false", "");
				}
			}
		}

		/// <summary>
		/// ローカルプレーヤ名を取得する
		/// </summary>
		/// <returns></returns>
		public string GetPlayerName()
		{
			return _playername;
		}

		/// <summary>
		/// ローカルプレーヤを取得する
		/// </summary>
		/// <returns>ローカルプレーヤオブジェクト</returns>
		public PlayerLocal GetLocalPlayer()
		{
			return _localplayer;
		}

		/// <summary>
		/// localplayerを設定
		/// </summary>
		/// <param name="player">プレーヤオブジェクト</param>
		public void SetLocalPlayer(PlayerLocal player)
		{
			_localplayer = player;
		}

		/// <summary>
		/// 全プレーヤを取得する
		/// </summary>
		/// <returns>プレーヤオブジェクトの配列を返す</returns>
		public ObservableCollection<Player> GetAllPlayers()
		{
			return _players;
		}

		/// <summary>
		/// 全プレーヤを取得する
		/// </summary>
		/// <returns>プレーヤオブジェクトの配列を返す</returns>
		public IEnumerable<Player> GetPlayers()
		{
			// Returns the playing participants sorted by Order. Gallery players are left out, and
			// so is the local player in a replay without ReplayLocal.
			List<Player> ret = new List<Player>();
			foreach (Player player in _players)
			{
				bool add = true;
				if (GetGameMode() == GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal && player == _localplayer)
				{
					add = false;
				}
				if (player.IsGallery)
				{
					add = false;
				}
				if (add)
				{
					ret.Add(player);
				}
			}

			ret.Sort((x, y) =>
			{
				return x.Order.CompareTo(y.Order);
			});

			return ret;
		}

		/// <summary>
		/// ギャラリーを取得する
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Player> GetGalleries()
		{
			// Gallery players only, in _players order, with the same exclusion of the local player
			// in a replay without ReplayLocal.
			List<Player> ret = new List<Player>();
			foreach (Player player in _players)
			{
				bool add = true;
				if (GetGameMode() == GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal && player == _localplayer)
				{
					add = false;
				}
				if (!player.IsGallery)
				{
					add = false;
				}
				if (add)
				{
					ret.Add(player);
				}
			}

			return ret;
		}

		/// <summary>
		/// プレイヤーレベルの設定
		/// </summary>
		public void SetPlayerLevel()
		{
			// A local player must exist. Without an input method yet, the level is left unchanged.
			// Otherwise it is calculated from the stored history for the current input method.
			if (GetLocalPlayer().CurrentInputMethod == null)
			{
				return;
			}

			// ローカルプレーヤのレベル判定
			PlayerLevel level = PlayerLevel.CalcLevel(_history, GetLocalPlayer().CurrentInputMethod);
			LogWriter.Instance.Out("Application: LocalPlayer[" + _localplayer.Name + " level:" + level.DisplayString + "]", LogWriter.LogLevel.Important);

			if (_localplayer != null)
			{
				_localplayer.Level = level;
			}
		}

		/// <summary>
		/// _lasttime and _currenttime drive the scaled replay clock in ProcReplayCommand. _readed
		/// records whether ReadHistory succeeded.
		/// </summary>
		private long _lasttime;
		private double _currenttime;
		private bool _readed;

		/// <summary>
		/// ワードの最低表示時間を計算して既定値を越えているか
		/// </summary>
		/// <param name="player">プレーヤオブジェクト</param>
		/// <returns>結果</returns>
		private bool InWaitTime(Player player)
		{
			// Returns true while the word has been shown for less than the player's CalcWaitTime.
			// Example: a wait of 500 ms and a word started 300 ms ago give true. A sped-up replay,
			// with Toggle above 0, skips the wait.
			if (GetGameMode() == GameMode.Replay && Toggle > 0)
			{
				return false;
			}

			if (CurrentTime - _wordstart < player.CalcWaitTime())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// ワードファイルを取得
		/// </summary>
		/// <returns>ファイルオブジェクト</returns>
		public File GetWordFile()
		{
			return _wordfile;
		}

		/// <summary>
		/// ワードファイル名を指定する
		/// </summary>
		/// <param name="wordfile">ファイル名</param>
		/// <param name="changed">ワードファイル以外の追加、編集があったか</param>
		public async Task SetWordFile(string wordfile, bool changed)
		{
			// Looks the file up in the word folder and then rebuilds the word list if needed.
			_wordfile = await (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderWord"), false)).GetFile(wordfile, false);

			await CreateWord(changed);
		}

		/// <summary>
		/// ワードの初期化
		/// </summary>
		/// <param name="next">真の時は次の単語をつくる</param>
		private async Task InitWord(bool next)
		{
			// With next, the local player is put into waiting, the current word is dropped, every
			// player's WaitTime is set, and a new word is sent if this side provides words.
			// Without next it only clears keys and composition.
			if (next)
			{
				// ローカルプレイヤーを単語待ちにする
				foreach (Player player in _players)
				{
					if (player == _localplayer)
					{
						GameStateGame.Instance.IsWaiting = true;
					}
				}

				// 解放する
				if (_word != null)
				{
					_word = null;
				}

				foreach (Player player in _players)
				{
					player.WaitTime = true;
				}

				// No word is sent in a replay, by a gallery that is not the host, or by a battle
				// client under the V4 rules, because those take the host's word.
				if (GetGameMode() != GameMode.Replay
					&& (_localplayer.IsHost || !_localplayer.IsGallery)
					&& !(VersionWeatherTyping.InstanceApp.EnableRuleV4() && GetGameMode() == GameMode.BattleClient))
				{
					SendWord(await _words.NextWord());
				}
			}
			else
			{
				ClearKey();
			}
		}

		public async Task CreateWord(bool changed)
		{
			// The list is rebuilt when it does not exist yet, when its author is not
			// KnownSignature.GarvilinSystem, or when the caller reports a change. Its name, author
			// and language are copied into Rule, which SendGameInfo sends and OnGameInfo compares.
			if (_words == null)
			{
				_words = new Words();
				changed = true;
			}
			if (_words.WordAuthor != KnownSignature.GarvilinSystem)
			{
				changed = true;
			}
			if (changed)
			{
				_words.Clear();

				WordSource source = await new WordSourceFactory().CreateWordSource(_wordfile, false, null);
				_words.Init(source);

				// ルール情報にユーザワード名を記録しておく
				WeatherTypingConfig.Instance.Rule.WordName = _words.WordName;
				WeatherTypingConfig.Instance.Rule.WordAuthor = _words.WordAuthor;
				WeatherTypingConfig.Instance.Rule.WordLanguage = _words.WordLanguage;
			}
		}

		/// <summary>
		/// メッセージを送る
		/// </summary>
		/// <param name="message">メッセージオブジェクト</param>
		private void SendMessage(P2PMessage message)
		{
			// Messages are dropped silently while no client exists, for example before InitP2P or
			// after the last DestroyP2P.
			if (WTClient == null)
			{
				return;
			}

			WTClient.Send(message);
		}

		/// <summary>
		/// アクションメッセージを送る
		/// </summary>
		private void SendPreAction()
		{
			// A null message means there is nothing new to report. A gallery builds the message
			// but never sends it.
			P2PMessagePreAction message = _localplayer.CreatePreActionMessage();
			if (message == null)
			{
				return;
			}

			LogWriter.Instance.Out("typePreAction[all] message before send", LogWriter.LogLevel.Debug);
			if (!IsGallery)
			{
				SendMessage(message);
			}
			LogWriter.Instance.Out("typePreAction[all] message after send", LogWriter.LogLevel.Debug);
		}

		/// <summary>
		/// アクションメッセージを送る
		/// </summary>
		private void SendAction()
		{
			// Works on a snapshot taken under the lock. A gallery feeds every player's action
			// message to its own OnReceive instead of the network, so its players still receive
			// actions and the sync check in Exec can pass.
			List<Player> players = new List<Player>();
			lock (this)
			{
				players.AddRange(_players);
			}
			foreach (Player player in players)
			{
				P2PMessageAction message = player.CreateActionMessage();
				if (message != null)
				{
					LogWriter.Instance.Out("typeAction[all] message[" + _frame + "] before send", LogWriter.LogLevel.Debug);
					if (IsGallery)
					{
						OnReceive(message);
					}
					else
					{
						SendMessage(message);
					}
					LogWriter.Instance.Out("typeAction[all] message[" + _frame + "] after send", LogWriter.LogLevel.Debug);
				};
			}
		}

		/// <summary>
		/// コマンドメッセージの送信
		/// </summary>
		/// <param name="command">コマンド</param>
		/// <param name="message">メッセージ</param>
		private void SendCommand(string command, string message)
		{
			// Only the battle host sends these state commands, such as Started, ShutUp and
			// PlayerLimit, each with an optional user-facing message.
			if (GetGameMode() != GameMode.BattleHost)
			{
				return;
			}

			SendMessage(new P2PMessageCommand()
			{
				Command = command,
				Message = message
			});
		}

		/// <summary>
		/// ワードメッセージを送る
		/// </summary>
		/// <param name="word">ワードオブジェクト</param>
		private void SendWord(Words.Word word)
		{
			// Each player may build its own message for the word. A null from a player sends
			// nothing for that player.
			foreach (Player player in _players)
			{
				P2PMessageWord message = player.CreateWordMessage(word);
				if (message != null)
				{
					LogWriter.Instance.Out("typeWord[all] before send", LogWriter.LogLevel.Important);
					SendMessage(message);
					LogWriter.Instance.Out("typeWord[all] after send", LogWriter.LogLevel.Important);
				}
			}
			LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("kanji[" + word.Kanji + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("hira[" + word.Hira + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.Info);
		}

		/// <summary>
		/// ゲーム情報メッセージを送る
		/// </summary>
		public void SendGameInfo()
		{
			LogWriter.Instance.Out("Application: GameInfo before send", LogWriter.LogLevel.Important);

			// The game-info message carries a fixed version field and the current Rule. It claims
			// host authority in BattleHost, Single and CPU modes, which OnGameInfo uses to decide
			// whether to adopt the rule.
			P2PMessageGameInfo message = new P2PMessageGameInfo() { PlayerID = _localplayer.ID };
			message.Version = 410;
			LogWriter.Instance.Out("Application: GameInfo old version[" + message.Version.ToString() + "]", LogWriter.LogLevel.Important);

			if (_gamemode == GameMode.BattleHost || _gamemode == GameMode.Single || _gamemode == GameMode.CPU)
			{
				message.Host = true;
			}
			else
			{
				message.Host = false;
			}
			message.Rule = WeatherTypingConfig.Instance.Rule;
			LogWriter.Instance.Out("rule[" + WeatherTypingConfig.Instance.Rule.ToString() + "]", LogWriter.LogLevel.Important);

			LogWriter.Instance.Out("typeGameInfo[all] before send", LogWriter.LogLevel.Important);
			SendMessage(message);
			LogWriter.Instance.Out("typeGameInfo[all] after send", LogWriter.LogLevel.Important);
		}

		/// <summary>
		/// プレーヤ情報メッセージを送る
		/// </summary>
		private void SendPlayerInfo()
		{
			P2PMessagePlayerInfo message = _localplayer.CreatePlayerInfoMessage();
			LogWriter.Instance.Out("typePlayerInfo[all] before send", LogWriter.LogLevel.Important);
			SendMessage(message);
			LogWriter.Instance.Out("typePlayerInfo[all] after send", LogWriter.LogLevel.Important);

			// In CPU mode the CPU player's info is sent over the same client right after the local
			// player's.
			if (GetGameMode() == GameMode.CPU)
			{
				var cpu = _players.Where(x => x.Kind == Player.PlayerKind.CPU);
				if (cpu.Count() > 0)
				{
					message = cpu.First().CreatePlayerInfoMessage();
					LogWriter.Instance.Out("typePlayerInfo[all] before send", LogWriter.LogLevel.Important);
					SendMessage(message);
					LogWriter.Instance.Out("typePlayerInfo[all] after send", LogWriter.LogLevel.Important);
				}
			}
		}

		/// <summary>
		/// ルール凍結メッセージを送る
		/// </summary>
		public void SendShutUp()
		{
			// Peers on versions without shut-up support are not sent the message. OnReceive covers
			// them by calling OnPlayerShutUp directly.
			if (VersionWeatherTyping.InstanceApp.EnableShutUp())
			{
				SendMessage(new P2PMessageShutUp() { PlayerID = _localplayer.ID });
			}
		}

		/// <summary>
		/// リスタートメッセージを送る
		/// </summary>
		public void SendRestart()
		{
			// Sent only when the version supports galleries. The receiving side reacts in
			// OnPlayerRestart.
			if (VersionWeatherTyping.InstanceApp.EnableGallery())
			{
				SendMessage(new P2PMessageRestart { PlayerID = _localplayer.ID });
			}
		}

		/// <summary>
		/// メッセージを受け取る
		/// </summary>
		/// <param name="message">メッセージオブジェクト</param>
		public void OnReceive(P2PMessage message)
		{
			// Every message is handled on the UI thread. Error messages come first and are never
			// recorded. Any exception from a handler is shown and ends the game without writing
			// history.
			UIDispatcher.UIDispatch(() =>
			{
				bool gameend = false;

				try
				{
					LogWriter.Instance.Out("Application: Receive", LogWriter.LogLevel.Debug);

					// エラー
					if (message is P2PMessageError)
					{
						OnP2PError(message);
						return;
					}

					// リプレイ再生していない、かつギャラリーではない、かつリプレイ残したい
					if (GetGameMode() != GameMode.Replay && !IsGallery && WeatherTypingConfig.Instance.IsSaveReplay)
					{
						// All other messages, add and remove included, are recorded for the replay
						// file, but only in a live, non-gallery game with replay saving on.
						_messageholder.Add(message);
					}

					// プレイヤー追加
					if (message is P2PMessageAddPlayer)
					{
						OnAddPlayer(message as P2PMessageAddPlayer);
						return;
					}

					// プレイヤー削除
					if (message is P2PMessageRemovePlayer)
					{
						OnRemovePlayer(message as P2PMessageRemovePlayer);
						return;
					}

					// The sender is matched by ID, ignoring case, and must match exactly one
					// player. Messages from unknown senders are dropped.
					IEnumerable<Player> players = _players.Where(x => x.ID.Equals(message.PlayerID, StringComparison.CurrentCultureIgnoreCase));
					if (players.Count() != 1)
					{
						return;
					}

					Player player = players.First();

					// アクション
					if (message is P2PMessageAction)
					{
						if (GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal)
						{
							if (player == _localplayer)
							{
								Playtime += (message as P2PMessageAction).TimeDelta;
							}
						}

						// The first action from a player before the match has synced marks that
						// player as waiting. The host then freezes the rule screen for everyone,
						// and under the V4 rules the host-like modes send the game info.
						if (!Synched && !player.IsWaiting)
						{
							player.IsWaiting = true;

							// 他のユーザをShutUpさせる
							if (GetGameMode() == GameMode.BattleHost)
							{
								// HOST
								SendShutUp();
							}
							else if (!VersionWeatherTyping.InstanceApp.EnableShutUp())
							{
								// バージョンが古い時
								OnPlayerShutUp(player, null);
							}

							if (VersionWeatherTyping.InstanceApp.EnableRuleV4() && GetGameMode() != GameMode.Replay)
							{
								if (GetGameMode() == GameMode.Single || GetGameMode() == GameMode.CPU || GetGameMode() == GameMode.BattleHost)
								{
									SendGameInfo();
								}
							}
						}

						OnAction(player, message as P2PMessageAction);
						return;
					}

					// 事前アクション
					if (message is P2PMessagePreAction)
					{
						OnPreAction(player, message as P2PMessagePreAction);
						return;
					}

					// ワード
					if (message is P2PMessageWord)
					{
						OnWord(player, message as P2PMessageWord);
						return;
					}

					// ゲーム情報
					if (message is P2PMessageGameInfo)
					{
						OnGameInfo(player, message as P2PMessageGameInfo);
						return;
					}

					// プレーヤ情報
					if (message is P2PMessagePlayerInfo)
					{
						OnPlayerInfo(player, message as P2PMessagePlayerInfo);
						return;
					}

					// やりなおし
					if (message is P2PMessageCancel)
					{
						OnPlayerCancel(player, message as P2PMessageCancel);
						return;
					}

					// 情報凍結
					if (message is P2PMessageShutUp)
					{
						OnPlayerShutUp(player, message as P2PMessageShutUp);
						return;
					}

					// リスタート
					if (message is P2PMessageRestart)
					{
						OnPlayerRestart(player, message as P2PMessageRestart);
						return;
					}
				}
				catch (Exception e)
				{
					LogWriter.Instance.Out("Application: Error[" + e.Message + "]", LogWriter.LogLevel.Error);
					LogWriter.Instance.StackTrace(e, LogWriter.LogLevel.Error);
					OnError(e.Message);
					gameend = true;
				}

				if (gameend)
				{
					GameOver(false);
				}
			});
		}

		private async void OnP2PError(P2PMessage message)
		{
			// Errors aimed at another player are ignored. An error with no destination, or one for
			// this player, is shown and blocks later messages.
			P2PMessageError player = message as P2PMessageError;

			// メッセージ指定がないか、自分あての場合だけ受け付ける
			if (!string.IsNullOrEmpty(player.Destination))
			{
				if (player.Destination != _localplayer.ID)
				{
					return;
				}
			}

			OnError(player.Message, true);

			if (LobbyCS.Instance == null)
			{
				return;
			}
			// When the local lobby member is the host or connected, the lobby wait is cancelled. A
			// host connection also closes the P2P link and returns to the chat page. In every
			// other case the lobby is ended.
			var member = LobbyCS.Instance.ClientInstance.GetMember(LobbyCS.Instance.PlayerName);
			if (member != null)
			{
				if (member.Host || member.Connect)
				{
					LobbyCS.Instance.Cancel();

					if (LobbyCS.Instance.Connection == ConnectionID.Host)
					{
						await EndP2P(WTClient);
						DestroyP2P(WTClient);
						SetGameMode(GameMode.None);
						NavigateBack(PageChat.Instance());
						return;
					}
				}
			}
			LobbyCS.Instance.EndLobby();
		}

		/// <summary>
		/// プレーヤ追加メッセージ
		/// </summary>
		/// <param name="message">プレーヤ追加メッセージ</param>
		public void OnAddPlayer(P2PMessageAddPlayer message)
		{
			// The local player is recognised by matching the client's PlayerID, ignoring case.
			// PlayerType 1 marks a gallery. The config color replaces the received one.
			Player player = null;
			// ローカルプレーヤの時前のIDを引き継ぐ
			if (message.PlayerID.Equals(WTClient.PlayerID, StringComparison.CurrentCultureIgnoreCase))
			{
				player = AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.Local, message.PlayerType == 1, message.Platform);
				_localplayer.PlayerColor = WeatherTypingConfig.Instance.PlayerColor; // Version2.3.0 マージ対応
				// In a replay, OnStartApp skips input-method setup, so the local player and its
				// PrePlayer get it here.
				if (GetGameMode() == GameMode.Replay)
				{
					// リプレイ時は入力メソッド、キーシステム変更はできない
					_localplayer.InitInputMethod(
						WeatherTypingConfig.Instance.UserInputMethod
						, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
					_localplayer.PrePlayer.InitInputMethod(
						WeatherTypingConfig.Instance.UserInputMethod
						, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod]
						, WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
				}
			}
			else if (message.PlayerID.Equals(PlayerCPU.CPUID, StringComparison.CurrentCultureIgnoreCase) && GetGameMode() != GameMode.Replay)
			{
				player = AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.CPU, false, "");

				var autoinputmethod = WeatherTypingConfig.Instance.AutoPlayerInputMethod[WeatherTypingConfig.Instance.AutoPlayer];

				player.InitInputMethod(
					autoinputmethod
					, WeatherTypingConfig.Instance.AutoPlayerKeyCustom[autoinputmethod]
					, WeatherTypingConfig.Instance.AutoPlayerInputCustom[autoinputmethod]
					, WeatherTypingConfig.Instance.AutoPlayerKeyboard[autoinputmethod]);
			}
			else
			{
				// A remote with version 0, or one this version cannot connect to in a networked
				// mode, is sent an error naming it, but it is still added below.
				if (message.Version == 0 || (GetGameMode() != GameMode.Single && GetGameMode() != GameMode.Replay && !VersionWeatherTyping.InstanceApp.EnableConnect(message.Version)))
				{
					string str = string.Format(ResourceManager.Instance.GetString("ErrorInvalidVersion"), message.PlayerName);

					SendMessage(new P2PMessageError() { PlayerID = _localplayer.ID, Message = str, Destination = message.PlayerID });

					LogWriter.Instance.Out("Application: Version check error. local[" + VersionWeatherTyping.InstanceApp.GetVersion() + "] remote[" + message.Version + "]", LogWriter.LogLevel.Error);
				}
				// A replay recorded by an unsupported version throws. OnReceive catches that and
				// ends the game.
				if (GetGameMode() == GameMode.Replay && message.Version != 0 && !VersionWeatherTyping.InstanceApp.EnableReplay(message.Version))
				{
					LogWriter.Instance.Out("Application: Replay version check error. local[" + VersionWeatherTyping.InstanceApp.GetVersion() + "] replay[" + message.Version + "]", LogWriter.LogLevel.Error);
					throw new Exception(ResourceManager.Instance.GetString("ErrorInvalidReplay"));
				}

				if (message.Version != 0)
				{
					// バージョン情報変更
					VersionWeatherTyping.InstanceApp.AdjustVersion(message.Version);
				}

				player = AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.Remote, message.PlayerType == 1, message.Platform);
			}

			// Version7.0.0-
			if (player.IsGallery)
			{
				// Gallery players get the default input method, which requires at least one input
				// method to report IsDefault.
				var galleryinputmethod = InputMethodFactory.InputMethods.Where(x => x.IsDefault()).First();

				player.InitInputMethod(
					galleryinputmethod
					, WeatherTypingConfig.Instance.UserKeyCustom[galleryinputmethod]
					, WeatherTypingConfig.Instance.UserInputCustom[galleryinputmethod]
					, WeatherTypingConfig.Instance.UserKeyboard[galleryinputmethod]);
			}
			// Version7.0.0-
			if (message.Host == message.PlayerID)
			{
				if (GetGameMode() != GameMode.Replay || !(player is PlayerLocal))
				{
					player.IsHost = true;
				}
			}
		}

		/// <summary>
		/// Removal from a peer may trigger the host-disconnect handling in DestroyPlayer.
		/// </summary>
		public void OnRemovePlayer(P2PMessageRemovePlayer message)
		{
			DestroyPlayer(message.PlayerID, true);
		}

		/// <summary>
		/// タイプメッセージ
		/// </summary>
		/// <param name="player">プレーヤオブジェクト</param>
		/// <param name="message">アクションメッセージ</param>
		public void OnAction(Player player, P2PMessageAction message)
		{
			LogWriter.Instance.Out("typeAction[" + player.Name + "] frame[" + message.Frame + "] time[" + message.Time + "] delta[" + message.TimeDelta + "] arrived", LogWriter.LogLevel.Debug);

			List<ExecCommand> actions = new List<ExecCommand>();

			// Each packed input holds three fields: bits 24 to 31 give the result, bits 16 to 23
			// the command kind, and bits 0 to 15 the key. Example: 0x01020041 decodes to result 1,
			// kind 2 and key 0x41.
			for (int i = 0; i < message.Input.Count(); i++)
			{
				actions.Add(new ExecCommand(
					(CommandItem.Kind)Enum.ToObject(typeof(CommandItem.Kind), (0xff & message.Input[i] >> 16)),
					(0xffff & message.Input[i]),
					(CommandItem.Result)Enum.ToObject(typeof(CommandItem.Result), (0xff & message.Input[i] >> 24))
				));
			}
			player.AddActions(actions);
			player.AddTotalTime(message.Time);

			// ギャラリー
			if (GetGameMode() != GameMode.Replay)
			{
				if (player is PlayerRemote)
				{
					return;
				}
			}

			if (message.InputString != null || message.Position != null)
			{
				if (message.InputString != null)
				{
					player.InputString = message.InputString;
				}
				if (message.Position != null)
				{
					player.Position = message.Position;
				}

				// 入力がない時のみ画面更新
				if (message.Input.Count() == 0)
				{
					if (player.InputString != null && player.Position != null)
					{
						player.UpdateDisplayString();
					}
				}
			}
		}

		public void OnPreAction(Player player, P2PMessagePreAction message)
		{
			// Pre-actions only update how another player's progress is shown. They are ignored for
			// the local player and during replays, and each field is applied only when present.
			LogWriter.Instance.Out("typePreAction[" + player.Name + "] arrived", LogWriter.LogLevel.Debug);

			// ローカルプレイヤーだったら事前入力は処理しない
			if (player == _localplayer)
			{
				return;
			}

			// ギャラリー
			if (GetGameMode() == GameMode.Replay)
			{
				return;
			}

			if (message.IsMiss != null)
			{
				player.IsMiss = message.IsMiss.Value;
			}
			if (message.InputString != null)
			{
				player.InputString = message.InputString;
			}
			if (message.Position != null)
			{
				player.Position = message.Position;
			}

			// 入力状態表示文字列の生成
			if (player.InputString != null && player.Position != null)
			{
				player.UpdateDisplayString();
			}
		}

		/// <summary>
		/// ワードメッセージ
		/// </summary>
		/// <param name="player">プレーヤオブジェクト</param>
		/// <param name="message">ワードメッセージ</param>
		public void OnWord(Player player, P2PMessageWord message)
		{
			LogWriter.Instance.Out("typeWord[" + player.Name + "] arrived", LogWriter.LogLevel.Info);

			// 動的にやる Join、Cancelでシャッフルが壊れるのを回避する
			if (!_wordchoiceInit)
			{
				_wordchoice = _players.GetEnumerator();
				_wordchoiceInit = true;
			}

			// 単語受信
			Words.Word word = new Words.Word();
			word.Language = message.Language;
			word.Kanji = message.Kanji;
			word.Hira = message.Hira;
			LogWriter.Instance.Out("Application: Word arrived", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("kanji[" + word.Kanji + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("hira[" + word.Hira + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.Info);

			// A newer word from the same player replaces any that has not been consumed yet.
			_receiveword[player] = word;
		}

		public void OnGameInfo(Player player, P2PMessageGameInfo message)
		{
			LogWriter.Instance.Out("typeGameInfo[" + player.Name + "] arrived", LogWriter.LogLevel.Important);

			// Version対策
			if (GetGameMode() == GameMode.Replay)
			{
				// A replay recorded by an unsupported version throws here too. Otherwise this side
				// takes on the recorded version, so later version-gated behaviour matches the
				// recording.
				if (!VersionWeatherTyping.InstanceApp.EnableReplay(message.Version))
				{
					LogWriter.Instance.Out("Application: Replay version check error. local[" + VersionWeatherTyping.InstanceApp.GetVersion() + "] replay[" + message.Version + "]", LogWriter.LogLevel.Error);
					throw new Exception(ResourceManager.Instance.GetString("ErrorInvalidReplay"));
				}

				if (VersionWeatherTyping.InstanceApp.GetVersion() != message.Version)
				{
					VersionWeatherTyping.InstanceApp.AdjustVersion(message.Version);
				}
			}

			// ローカルが単語情報を持っていない場合、ルールが違うのでミスマッチにしておく
			if (!VersionWeatherTyping.InstanceApp.EnableRuleV4())
			{
				// Before the V4 rules, a word set whose name or author differs from this side's
				// empties both fields, so the mismatch is visible on the rule screen.
				if (WeatherTypingConfig.Instance.Rule.WordName != message.Rule.WordName || WeatherTypingConfig.Instance.Rule.WordAuthor != message.Rule.WordAuthor)
				{
					LogWriter.Instance.Out("Application: Word differ", LogWriter.LogLevel.Important);
					WeatherTypingConfig.Instance.Rule.WordName = "";
					WeatherTypingConfig.Instance.Rule.WordAuthor = "";
				}
			}

			// ホストのみ設定可能
			if (message.Host)
			{
				WeatherTypingConfig.Instance.RuleHost = message.Rule;
				WeatherTypingConfig.Instance.RuleResult = message.Rule;
				IsShutUp = true;
				ShutUpCallback?.Invoke();
				LogWriter.Instance.Out("Rule[" + WeatherTypingConfig.Instance.RuleHost + "]", LogWriter.LogLevel.Important);
			}
		}

		public void OnPlayerInfo(Player player, P2PMessagePlayerInfo message)
		{
			LogWriter.Instance.Out("typePlayerInfo[" + player.Name + "] arrived", LogWriter.LogLevel.Important);

			if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo())
			{
				player.Name = message.PlayerName;
			}
			player.PlayerColor = message.PlayerColor; // Version2.3.0 追加
			int handicap = message.Handicap;
			player.Handicap = handicap;
			LogWriter.Instance.Out("Application: Player[" + player.Name + "] handicap:" + handicap, LogWriter.LogLevel.Important);
			// The handicap arrives in tenths. Example: a raw 15 becomes 1.5.
			player.Handicap = handicap / 10d;

			int level = message.Level;
			player.Level.FromRaw(level);
			LogWriter.Instance.Out("Application: Player[" + player.Name + "] level:" + level, LogWriter.LogLevel.Important);

			// A player whose input method is already set keeps it, so repeated player-info
			// messages only refresh name, color, handicap and level.
			if (player.IsInitInputMethod)
			{
				return;
			}

			// With the plugin style, only the input method's identity is recorded and no custom
			// settings or keyboard are given. The older style resolves an installed method and
			// keyboard and throws when either is missing, which makes OnReceive end the game.
			if (VersionWeatherTyping.InstanceApp.IMPlugin())
			{
				// Version5.0.0 入力メソッド制御を変更
				player.InitInputMethod(new InputMethodLocal()
				{
					Author = message.InputMethodAuthor,
					Name = message.InputMethodName,
					Version = message.InputMethodVersion,
					Weight = message.InputMethodWeight
				}, null, null, null); // Version7.0.0 ゲストはシステムで設定した入力方式を使用するため指定しない
			}
			else
			{
				InputMethod inputmethod = InputMethodFactory.Find(message.InputMethodAuthor, message.InputMethodName, message.InputMethodVersion);
				if (inputmethod == null)
				{
					LogWriter.Instance.Out("Application: No InputMethod[" + message.InputMethodAuthor + "," + message.InputMethodName + "," + message.InputMethodVersion + "]", LogWriter.LogLevel.Error);
					throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorNoInputMethod"), player.Name, message.InputMethodName));
				}
				LogWriter.Instance.Out("Application: Player[" + player.Name + "] InputMethod[" + inputmethod.ID + "]", LogWriter.LogLevel.Important);
				IKeyCustom keycustom = inputmethod.KeyFilter.CreateKeyCustom();
				IInputCustom inputcustom = inputmethod.InputFilter.CreateInputCustom();

				KeyCustomReader keycustomreader = new KeyCustomReader();
				keycustomreader.Read(inputmethod.KeyFilter, keycustom, message.KeyCustom);

				InputCustomReader inputcustomreader = new InputCustomReader();
				inputcustomreader.Read(inputcustom, message.InputCustom);

				InputKeyboardImpl keyboard = InputKeyboardFactory.Find(message.InputKeyboardAuthor, message.InputKeyboardName, message.InputKeyboardVersion);
				_inputCustoms.Add(inputcustom);
				player.InitInputMethod(inputmethod, keycustom, inputcustom, keyboard);

				LogWriter.Instance.Out("InputMethod Config", LogWriter.LogLevel.Important);

				player.CurrentKeyboard = InputKeyboardFactory.Find(message.InputKeyboardAuthor, message.InputKeyboardName, message.InputKeyboardVersion);
				if (player.CurrentKeyboard == null)
				{
					LogWriter.Instance.Out("Application: No Keyboard[" + message.InputKeyboardAuthor + ":" + message.InputKeyboardName + ":" + message.InputKeyboardVersion + "]", LogWriter.LogLevel.Error);
					throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorNoInputKeyboard"), player.Name, message.InputKeyboardName));
				}
				LogWriter.Instance.Out("Application: Player[" + player.Name + "] InputKeyboard[" + player.CurrentKeyboard.ID + "]", LogWriter.LogLevel.Important);
			}
		}

		public void OnPlayerCancel(Player player, P2PMessageCancel message)
		{
			// A cancel from the host unfreezes the rule screen. Any canceller loses its queued
			// actions and its recorded messages, and returns to not waiting, so its next action
			// starts the waiting path in OnReceive again.
			if (player.IsHost)
			{
				// 凍結していたので見えるようにする
				WeatherTypingConfig.Instance.RuleHost = new Rule();
				IsShutUp = false;
				ShutUpCallback?.Invoke();
			}
			player.ClearActions();
			_messageholder.Remove(player);

			// 待機状態
			player.IsWaiting = false;
		}

		public void OnPlayerShutUp(Player player, P2PMessageShutUp message)
		{
			if (GetGameMode() == GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal)
			{
				return;
			}
		}

		public void OnPlayerRestart(Player player, P2PMessageRestart message)
		{
			// Only a restart from someone other than the local player reaches the restart
			// callback.
			if (!(player is PlayerLocal))
			{
				RestartCallback?.Invoke();
			}
		}

		public void ReceiveWord()
		{
			// Takes a word only once the rule version's conditions are met; otherwise it returns
			// and Exec tries again on the next frame. Once a word is chosen, the input automaton
			// and every player's wait are reset.
			if (VersionWeatherTyping.InstanceApp.EnableRuleV4())
			{
				if (!DetermineWordV4())
					return;
			}
			else
			{
				if (!DetermineWordV3())
					return;
			}

			LogWriter.Instance.Out("A word chosen", LogWriter.LogLevel.Important);
			LogWriter.Instance.Out("language[" + _word.Language + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("kanji[" + _word.Kanji + "]", LogWriter.LogLevel.Info);
			LogWriter.Instance.Out("hira[" + _word.Hira + "]", LogWriter.LogLevel.Info);

			// キーを全部開放しておく
			InputAutomaton.Clear();

			foreach (Player player in _players)
			{
				player.WaitTime = true;
				_wordstart = CurrentTime;
			}

			// V4.0.2 やっつけ修正
			int waiting = 0;
			// Under the V4 rules, every word after the first is held back by AfterWordTime
			// milliseconds. Example: 1500 means the second word appears 1.5 s after it was chosen.
			if (WordHistory.Count() != 0 && VersionWeatherTyping.InstanceApp.EnableRuleV4())
			{
				// V4 2回目以降
				waiting = WeatherTypingConfig.Instance.AfterWordTime;
			}
			// The continuation runs on the UI thread between frames, so the frame loop does not
			// change _word and _players, or send the CPU's first action, in the middle of it.
			Task.Delay(waiting).ContinueWith(_ =>
			{
				// AfterWordTime時間が経過した後で実行する
				foreach (Player player in _players)
				{
					// All players and the local PrePlayer get the same word. Then the local
					// player's waiting ends, which lets Exec run full frames again, and the CPU
					// players start typing.
					player.SetWord(_word.Language, _word.Kanji, _word.Hira);
				}
				_localplayer.PrePlayer.SetWord(_word.Language, _word.Kanji, _word.Hira);

				foreach (Player player in _players)
				{
					if (player.IsStarted)
					{
						if (player == _localplayer)
						{
							GameStateGame.Instance.IsWaiting = false;
						}
						if (player.Kind == Player.PlayerKind.CPU)
						{
							(player as PlayerCPU).StartInput();
						}
					}
				}

				WordHistory.Add(_word.Kanji);

				ClearKey();
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public bool DetermineWordV4()
		{
			// Under the V4 rules only one player's word counts: the local player's in Single and
			// CPU modes, otherwise the host's, the last one in _players order if several are
			// marked host. Returns false until that word has arrived.
			Player player = null;

			foreach (Player player2 in _players)
			{
				if (GetGameMode() == GameMode.Single || GetGameMode() == GameMode.CPU)
				{
					if (player2 == _localplayer)
					{
						player = player2;
					}
				}
				else if (player2.IsHost)
				{
					player = player2;
				}
			}

			if (!_receiveword.ContainsKey(player) || _receiveword[player] == null)
			{
				return false;
			}

			_word = _receiveword[player];
			_receiveword[player] = null;

			return true;
		}

		public bool DetermineWordV3()
		{
			// 全部きていなかったら終了
			bool ready = true;

			foreach (Player player in _players)
			{
				if (!_receiveword.ContainsKey(player) || _receiveword[player] == null)
				{
					if (GetGameMode() == GameMode.Replay && player == _localplayer)
					{
						continue;
					}
					if (player.IsGallery)
					{
						continue;
					}
					ready = false;
				}
			}

			if (!ready)
			{
				return false;
			}

			// ワードを代表して確定させる
			if (!_wordchoice.MoveNext())
			{
				_wordchoice.Reset();
				_wordchoice.MoveNext();
			}
			// リプレイの時はローカルは飛ばす
			if (GetGameMode() == GameMode.Replay)
			{
				if (_wordchoice.Current == _localplayer)
				{
					if (!_wordchoice.MoveNext())
					{
						_wordchoice.Reset();
						_wordchoice.MoveNext();
					}
				}
			}
			Player chosen = _wordchoice.Current as Player;

			// ワードの確定
			foreach (Player player in new List<Player>(_receiveword.Keys))
			{
				if (player == chosen)
				{
					if (_word != null)
					{
						_word = null;
					}
					_word = _receiveword[player];
					_receiveword[player] = null;
				}
				else
				{
					_receiveword[player] = null;
				}
			}

			return true;
		}

		public Words GetWords()
		{
			return _words;
		}

		public Words.Word GetWord()
		{
			return _word;
		}

		/// <summary>
		/// ゲームモードを設定する
		/// </summary>
		public void SetGameMode(GameMode mode)
		{
			// Changing the mode alters which branches sending, receiving and word choice take.
			// BackPrevAsync and OnP2PError set it back to None.
			_gamemode = mode;
		}

		/// <summary>
		/// ゲームモードを取得する
		/// </summary>
		public GameMode GetGameMode()
		{
			return _gamemode;
		}
	}
}
