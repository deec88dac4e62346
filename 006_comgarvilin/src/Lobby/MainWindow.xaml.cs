/*
 * Runs the lobby's main window. On load it sets up a native helper bound to the window handle,
 * loads two named sounds, updates game info, creates UPnP and shows the main page. On closing it
 * ends the lobby client, saves the window size and releases the native helper. Frame navigation
 * keeps no history, and Back is replayed as an Escape key press to the current page. InitIdle and
 * EndIdle form a pair: a one-second timer polls the native idle time and switches the local
 * member's status to away and back. Message helpers show dialogs on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Sound;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby
{
	/// <summary>
	/// MainWindow
	/// </summary>

	//========================================================================================================================
	//========================================================================================================================
	//========================================================================================================================
	public partial class MainWindow : Window, INavigator
	{
		//************************************************************
		// DLL
		//************************************************************
		//BOOL FlashWindow( HWND hWnd, BOOL bInvert );
		[DllImport( "user32.dll" )]
		private static extern bool FlashWindow( IntPtr hwnd, bool bInvert );

		//************************************************************
		// 定数・列挙定義
		//************************************************************


		//************************************************************
		// public プロパティ
		//************************************************************
		/// <summary>
		/// 自Windowのインスタンス取得
		/// </summary>
		public static MainWindow Instance { get { return ( Application.Current as App ).MainWindow as MainWindow; } }

		/// <summary>
		/// このアプリケーション専用のHTTPクラスインスタンスを生成
		/// </summary>
		public HTTP Http
		{
			get
			{
				// Each access builds a new HTTP instance. It copies the proxy ID and password from
				// config when they are set, adding the password one character at a time to a
				// SecureString.
				HTTP http = new HTTP();

				if ( LobbyConfig.Instance.ProxyID != null )
				{ http.Credential.ID = LobbyConfig.Instance.ProxyID; }
				if ( LobbyConfig.Instance.ProxyPassword != null )
				{
					http.Credential.Password = new SecureString();
					foreach ( char c in LobbyConfig.Instance.ProxyPassword )
					{ http.Credential.Password.AppendChar( c ); }
				}
				// Wiring OnAuthorize to ProxyAuth means a proxy authorization request opens the
				// credential popup below.
				http.OnAuthorize = new HTTP.Authorize( ProxyAuth );

				return http;
			}
		}

		/// <summary>
		/// Opens the popup filled with the saved proxy credentials. Whatever the popup returns, it
		/// then copies the entered ID and password into both the request credential and
		/// LobbyConfig. It returns true only for a nonzero popup result.
		/// </summary>
		public async Task<bool> ProxyAuth( string message, HTTP.CredentialInformation credential )
		{
			ProxyAuth popup = new ProxyAuth();
			popup.Message = message;
			if ( LobbyConfig.Instance.ProxyID != null )
			{ popup.ID = LobbyConfig.Instance.ProxyID; }
			if ( LobbyConfig.Instance.ProxyPassword != null )
			{ popup.Password = LobbyConfig.Instance.ProxyPassword; }
			int result = await popup.Show( this, PlacementMode.Center );

			credential.ID = popup.ID;
			credential.Password = new SecureString();
			foreach ( char c in popup.Password )
			{ credential.Password.AppendChar( c ); }

			LobbyConfig.Instance.ProxyID = popup.ID;
			LobbyConfig.Instance.ProxyPassword = popup.Password;

			return result != 0;
		}

		/// <summary>
		/// UPnPインスタンス
		/// </summary>
		public UPnP UPnPInstance { get; set; }

		/// <summary>
		/// テストモードフラグ
		/// </summary>
		public bool IsTest { get { return false; } }

		//************************************************************
		// protected メンバー変数
		//************************************************************


		//************************************************************
		// private メンバー変数
		//************************************************************
		private DispatcherTimer _idleTimer;

		/// <summary>
		/// True while the status has been switched to away; ChangeIdle uses it so only real
		/// transitions send a status change.
		/// </summary>
		private bool _idle;

		/// <summary>
		/// Holds the status to restore when idle ends. It is set by InitIdle and cleared by
		/// EndIdle, so non-null means idle tracking is running.
		/// </summary>
		private string _oldStatus;

		/// <summary>
		/// サウンド管理
		/// </summary>
		private Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();

		//************************************************************
		// コンストラクタ・デストラクタ
		//************************************************************
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			// Makes XAML bindings in this window resolve against the window's own properties.
			this.DataContext = this;

			// Passes the window to the size manager; OnClosing later calls WindowUpdate on the
			// same manager.
			LobbyConfig.Instance.SizeManager.WindowInit( this );
		}

		//************************************************************
		// public メンバー関数
		//************************************************************
		/// <summary>
		/// ページ遷移
		/// </summary>
		/// <param name="page">遷移先</param>
		public void Navigate( Page page )
		{
			// Runs through Dispatcher.Invoke so callers on other threads can navigate too.
			Dispatcher.Invoke( ( ) =>
			{
				// Clears every back entry so the frame never keeps history and each page starts
				// fresh.
				while ( this._frame.CanGoBack )
				{ this._frame.RemoveBackEntry(); }
				this._frame.Navigate( page );
			} );
		}

		//************************************************************
		// イベントハンドラ
		//************************************************************
		/// <summary>
		/// Window.Loaded
		/// </summary>
		/// <param name="sender">呼出し元</param>
		/// <param name="e">イベント引数</param>
		private async void OnLoaded( object sender, RoutedEventArgs e )
		{
			string errStr = null;
			try
			{
				// CommonNativeインスタンス生成
				CommonNative.Instance = new CommonNative();
				CommonNative.Instance.Initialize();

				// The window handle exists only once the window has an HwndSource, which is why
				// this setup runs in Loaded and not in the constructor.
				IntPtr ptr = ( ( HwndSource.FromVisual( this ) as HwndSource ).Handle );
				long result = CommonNative.Instance.Functions.create( ptr );
				// A nonzero result means failure: it is logged in hex, and a localized message is
				// thrown to the catch block below.
				if ( result != 0 )
				{
					LogWriter.Instance.Out( "MainWindow:InitApp:" + result.ToString( "x" ), LogWriter.LogLevel.Error );
					throw new Exception( ResourceManager.Instance.GetString( null, "ErrorInitApp" ) );
				}

				// キーワード来なタイムサウンド作成
				Sound sound = new SoundNative();
				// The file path is built from the write path, the sound folder and the file name,
				// all three taken from resources.
				sound.Create( new com.garvilin.Common.IO.File( Path.Combine( PathManager.GetWritePath(), ResourceManager.Instance.GetString( null, "FolderSound" ), ResourceManager.Instance.GetString( null, "SoundKeyword" ) ) ) );
				// PlaySound looks sounds up by these keys; Add throws if a key is added twice.
				this._sounds.Add( "keyword", sound );

				// ボタン押下音作成
				sound = new SoundNative();
				sound.Create( new com.garvilin.Common.IO.File( Path.Combine( PathManager.GetWritePath(), ResourceManager.Instance.GetString( null, "FolderSound" ), ResourceManager.Instance.GetString( null, "SoundButton" ) ) ) );
				this._sounds.Add( "button", sound );

				GameInfo.Instance = new GameInfoWeatherTyping();
				// Awaited so that UPnP creation and navigation to the main page happen only after
				// game info has been updated.
				await GameInfo.Instance.Update( LobbyConfig.Instance );

				this.UPnPInstance = new UPnP();

				// Viewメイン画面に遷移
				Navigate( PageMain.Instance() );
			}
			catch ( Exception ex )
			{
				// Any failure in the setup chain is logged and shown as an error, then the process
				// exits with code 0.
				LogWriter.Instance.Out( "MainWindow.InitApp[" + ex.Message + "]", LogWriter.LogLevel.Error );
				errStr = ex.Message;
				OnError( errStr );
				System.Environment.Exit( 0 );
			}
		}

		/// <summary>
		/// Window.Closing
		/// </summary>
		/// <param name="sender">呼出し元</param>
		/// <param name="e">イベント引数</param>
		private void OnClosing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// クライアントの終了処理
			if ( LobbyCS.Instance != null )
			{
				// Ends the lobby client before the native helper is destroyed.
				LobbyCS.Instance.EndLobby();
			}

			LobbyConfig.Instance.SizeManager.WindowUpdate( this );

			// CommonNative解放
			if ( CommonNative.Instance != null )
			{
				// Skipped when OnLoaded never created the native instance.
				CommonNative.Instance.Functions.destroy();
			}
		}

		/// <summary>
		/// キー押下（単キーのみ）
		/// </summary>
		/// <param name="sender">イベント送信元のインスタンス</param>
		/// <param name="e">イベント引数</param>
		private void OnKeyDown( object sender, KeyEventArgs e )
		{
			// Only keys found in FrameworkKeyMap are forwarded, as mapped integer codes. Pages
			// that do not implement IKeyboardListener receive nothing.
			if ( KeyCode.FrameworkKeyMap.ContainsKey( e.Key ) )
			{
				IKeyboardListener listener = this._frame.Content as IKeyboardListener;
				if ( listener != null )
				{
					int key = KeyCode.FrameworkKeyMap[e.Key];
					listener.OnKey( key );
				}
			}
		}

		/// <summary>
		/// マウスホイール
		/// </summary>
		/// <param name="sender">イベント送信元のインスタンス</param>
		/// <param name="e">イベント引数</param>
		private void OnMouseWheel( object sender, MouseWheelEventArgs e )
		{
			// Requires Control as the only modifier. A negative delta zooms down, a positive one
			// zooms up, and a zero delta does nothing.
			if ( Keyboard.Modifiers == ModifierKeys.Control )
			{
				if ( e.Delta < 0 )
				{
					LobbyConfig.Instance.ZoomDown();
				}
				else if ( e.Delta > 0 )
				{
					LobbyConfig.Instance.ZoomUp();
				}
			}
		}

		/// <summary>
		/// フレームのナビゲーション開始
		/// </summary>
		/// <param name="sender">イベント送信元のインスタンス</param>
		/// <param name="e">イベント引数</param>
		private void OnNavigating( object sender, NavigatingCancelEventArgs e )
		{
			// エスケープキー押下で戻る
			switch ( e.NavigationMode )
			{
				// Back navigation is cancelled and replaced by a synthetic Escape KeyDown through
				// InputManager. The current page then handles it the way OnKeyDown would.
				case NavigationMode.Back:
					{
						KeyEventArgs ke = new KeyEventArgs( Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape );
						ke.RoutedEvent = Keyboard.KeyDownEvent;
						InputManager.Current.ProcessInput( ke );
                        e.Cancel = true;
					}
					break;
				case NavigationMode.Forward:
					{
						// Forward navigation is always cancelled.
						e.Cancel = true;
					}
					break;
			}
		}

		//************************************************************
		// メンバー関数
		//************************************************************
		/// <summary>
		/// アプリケーションを点滅させて通知する。
		/// アプリケーションがアクティブな場合は何もしていしない。
		/// </summary>
		public void Flash()
		{
			// Flashes the taskbar entry once, and only while the window lacks focus.
			if ( !this.IsFocused )
			{
				IntPtr ptr = ( ( HwndSource.FromVisual( this ) as HwndSource ).Handle );
				FlashWindow( ptr, false );
			}
		}

		/// <summary>
		/// 情報通知
		/// </summary>
		/// <param name="message">通知メッセージ</param>
		public async Task OnInformation( string message )
		{
			// Shows an OK-only information box on the UI thread; the result is discarded.
			await UIDispatcherAsync<Task>.UIDispatchAsync( async delegate
			{ MessagePanel.MessageBoxResult result = await Show( message, MessagePanel.MessageBoxButton.OK, MessagePanel.MessageBoxImage.Information ); } );
		}

		/// <summary>
		/// 続行確認
		/// </summary>
		/// <param name="message">通知メッセージ</param>
		public async Task<bool> OnWarning( string message )
		{
			return await UIDispatcherAsync<Task<bool>>.UIDispatchAsync( async delegate
			{
				MessagePanel.MessageBoxResult result = await Show( message, MessagePanel.MessageBoxButton.OKCancel, MessagePanel.MessageBoxImage.Warning );
				// Returns true only when the user chose OK. Cancel or closing the box gives false.
				return result == MessagePanel.MessageBoxResult.OK;
			} );
		}

		/// <summary>
		/// エラー通知
		/// </summary>
		/// <param name="message">通知メッセージ</param>
		public void OnError( string message )
		{
			// The display is dispatched without being awaited, so the caller continues before the
			// message is closed.
			UIDispatcher.UIDispatch( async delegate
			{ await Show( message ); } );
		}

		/// <summary>
		/// メッセージ通知
		/// </summary>
		/// <param name="message">通知メッセージ</param>
		private async Task Show( string message )
		{
			await this._message.Show( message );
		}

		private async Task<MessagePanel.MessageBoxResult> Show( string message, MessagePanel.MessageBoxButton button, MessagePanel.MessageBoxImage image, MessagePanel.MessageBoxResult defaultButton = MessagePanel.MessageBoxResult.OK )
		{
			return await this._message.Show( message, button, image, defaultButton );
		}


		/// <summary>
		/// アイドル管理の初期化
		/// </summary>
		public void InitIdle()
		{
			// Idle tracking needs both the native helper and the lobby client; if either is
			// missing, this returns silently.
			if ( CommonNative.Instance == null )
			{ return; }
			if ( LobbyCS.Instance == null )
			{ return; }

			// 既に実行が始まっている場合
			if ( this._idleTimer != null )
			{
				// クリアする
				EndIdle();
			}

			// アイドル時間計測開始
			CommonNative.Instance.Functions.hookidle();

			// 現在のステータスを保存
			this._oldStatus = LobbyCS.Instance.ClientInstance.LocalMember.Status;

			// タイマ作成
			this._idleTimer = new DispatcherTimer( DispatcherPriority.Normal );
			// Polls once per second.
			this._idleTimer.Interval = new TimeSpan( 0, 0, 1 );
			this._idleTimer.Tick += ( sender, e ) =>
			{
				int idleTime = CommonNative.Instance.Functions.getidle();

				// IdleTime is read as minutes and compared against a millisecond count. For
				// example, IdleTime 5 gives 5*60*1000 = 300000, so the member goes away after
				// 300000 ms without input.
				if ( idleTime > LobbyConfig.Instance.IdleTime * 60 * 1000 )
				{
					// Called on every tick; ChangeIdle ignores calls that do not change the state.
					ChangeIdle( true );
				}
				else
				{
					ChangeIdle( false );
				}

				LogWriter.Instance.Out( "idle:" + idleTime, LogWriter.LogLevel.DebugAPI );
			};

			// タイマ開始
			this._idleTimer.Start();

			// ログを出力
			LogWriter.Instance.Out( "Lobby Hook Start", LogWriter.LogLevel.Event );
		}

		/// <summary>
		/// アイドル管理の終了
		/// </summary>
		public void EndIdle()
		{
			if ( CommonNative.Instance == null )
			{ return; }
			if ( LobbyCS.Instance == null )
			{ return; }

			// 既に開始していない場合
			if ( this._idleTimer == null )
			{
				// 何もしない
				return;
			}

			// アイドル状態にある場合
			ChangeIdle( false );

			// タイマ停止
			this._idleTimer.Stop();

			// アイドル時間計測終了
			CommonNative.Instance.Functions.unhookidle();

			// インスタンス解放
			this._idleTimer = null;
			// Clearing this makes ResetIdle do nothing until the next InitIdle.
			this._oldStatus = null;

			// ログを出力
			LogWriter.Instance.Out( "Lobby Hook End", LogWriter.LogLevel.Event );
		}

		/// <summary>
		/// アイドル状態の変更
		/// </summary>
		/// <param name="idle">アイドル状態にするかどうか。trueの場合はアイドル状態、falseの場合は解除する</param>
		private void ChangeIdle( bool idle )
		{
			string status = "";
			if ( idle )
			{
				// 既にアイドル状態の場合
				if ( this._idle )
				{
					// 何もしない
					return;
				}

				// The away status text comes from resources.
				status = ResourceManager.Instance.GetString( null, "StatusAway" );
				this._idle = true;

				// ログを出力
				LogWriter.Instance.Out( "Idle Start", LogWriter.LogLevel.Event );
			}
			else
			{
				// アイドル状態ではない場合
				if ( !this._idle )
				{
					// 何もしない
					return;
				}

				// Restores the status saved by InitIdle or ResetIdle.
				status = this._oldStatus;
				this._idle = false;

				// ログを出力
				LogWriter.Instance.Out( "Idle End", LogWriter.LogLevel.Event );
			}

			LobbyMember member = LobbyCS.Instance.ClientInstance.LocalMember;
			// Resends the local member's details unchanged except for the status. The name is
			// passed twice, and the password is read from config.
			LobbyCS.Instance.ClientInstance.Change( GameInfo.Instance.Version.ToString(), member.Name, member.Name, LobbyConfig.Instance.PlayerPassword, member.Color, status, member.Info, member.Link );
		}

		/// <summary>
		/// アイドル状態維持
		/// </summary>
		public void ResetIdle()
		{
			// While tracking runs, this re-reads the member's current status, so the status set
			// most recently is the one restored when idle ends.
			if ( this._oldStatus != null )
			{ this._oldStatus = LobbyCS.Instance.ClientInstance.LocalMember.Status; }
		}

		/// <summary>
		/// サウンド再生
		/// </summary>
		public void PlaySound( string name )
		{
			// The name must be "keyword" or "button", the keys added in OnLoaded; the dictionary
			// indexer throws for any other name.
			if ( LobbyConfig.Instance.IsSound && this._sounds[name] != null )
			{
				// Play runs synchronously on the application dispatcher, so callers on other
				// threads block until it has been started.
				Application.Current.Dispatcher.Invoke( ( ) =>
				{
					this._sounds[name].Play();
				} );
			}
		}
	}
}
