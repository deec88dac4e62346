/*
 * Hosts the game's window. On load it starts the native layer, creates the
 * WeatherTypingApplication, takes the game mode and player overrides from App.Parameters, and
 * registers itself as the navigator, so pages are shown in _frame with no back history. Keys found
 * in KeyCode.FrameworkKeyMap are forwarded to the current page as integer codes, with modifier
 * state kept in _ctrl and _alt. Closing has two phases: a running game cancels the first close and
 * ends asynchronously, and the callbacks close the window again once _app is cleared. It also
 * exposes message boxes, the proxy credential prompt and the key-array popup.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Shell;

using CommonWPF;

using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.UI;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net.HTTP;
using com.garvilin.Common.Net;
using com.garvilin.Common.Imaging;

using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.view;

namespace com.garvilin.WeatherTyping
{
    /// <summary>
    /// MainWindow.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class MainWindow : Window, INavigator, IWindowBase
    {
        /// <summary>
        /// Requested visibility for the key-array popup; Switch is resolved into Show or Hide from
        /// the popup's current state.
        /// </summary>
        public enum KeyArrayAction
        {
            Show,
            Hide,
            Switch
        }

        public bool IsTest
        {
            get { return false; }
        }

        /// <summary>
        /// Set by InitApp and cleared by Reclose, so null tells OnClosing there is no application
        /// left to end or destroy.
        /// </summary>
        WeatherTypingApplication _app;
        TaskbarItemInfo _taskbar;
        /// <summary>
        /// Latched modifier state, set and cleared by key events and reset on deactivation; OR'ed
        /// into each other forwarded key code.
        /// </summary>
        bool _ctrl;
        bool _alt;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            // When the app reports it cannot run, the constructor stops before
            // InitializeComponent, so no named elements exist; OnClosing checks the same flag
            // before touching them.
            if( !( App.Current as App ).CanRun )
            {
                return;
            }
            InitializeComponent();

            DataContext = this;
            _message.SetOwner( _main );

            _taskbar = new System.Windows.Shell.TaskbarItemInfo();
            this.TaskbarItemInfo = _taskbar;

            // Size and position applied here are written back by WindowUpdate in OnClosing.
            WeatherTypingConfig.Instance.SizeManager.WindowInit( this );
        }

        void OnLoaded( object sender, RoutedEventArgs e )
        {
            InitApp();
        }

        public void Navigate( Page page )
        {
            // Runs on the UI thread through Dispatcher.Invoke, so callers on other threads can
            // navigate; the call blocks until it is done.
            this.Dispatcher.Invoke(
                new System.Action(
                    () =>
                    {
                        // Back entries are removed before navigating so the frame never keeps
                        // history; together with OnNavigating this disables the frame's own back
                        // and forward.
                        while( _frame.CanGoBack )
                        {
                            _frame.RemoveBackEntry();
                        }
                        _frame.Navigate( page );
                    }
                )
            );
        }

        /// <summary>
        /// async void so it can be started from OnLoaded; any failure becomes a message shown to
        /// the user, followed by process exit with code 0.
        /// </summary>
        async void InitApp()
        {
            string error = null;
            try
            {
                CommonNative.Instance = new CommonNative();
                CommonNative.Instance.Initialize();
                // The native layer is bound to this window's Win32 handle, which the presentation
                // source provides once the window is loaded.
                var hwnd = ( PresentationSource.FromVisual( this ) as System.Windows.Interop.HwndSource ).Handle;
                var result = CommonNative.Instance.Functions.create( hwnd );
                // A non-zero result is logged in hexadecimal (255 logs as "ff") and replaced by
                // the localized ErrorInitApp message from the common_wt module.
                if( result != 0 )
                {
                    LogWriter.Instance.Out( "MainWindow:InitApp:" + result.ToString( "x" ), LogWriter.LogLevel.Critical );
                    throw new System.Exception( ResourceManager.Instance.GetString( CommonWT.ResourceModule, "ErrorInitApp" ) );
                }
                WeatherTypingApplication.Instance = new WeatherTypingApplication();
                _app = WeatherTypingApplication.Instance;
                _app.SetNavigator( this );
                // Mode options are checked in the order replay, host, connect, so the first one
                // present wins; with none, SetGameMode is not called.
                if( ( App.Current as App ).Parameters.ContainsKey( "replay" ) )
                {
                    _app.SetGameMode( WeatherTypingApplication.GameMode.Replay );
                }
                else if( ( App.Current as App ).Parameters.ContainsKey( "host" ) )
                {
                    _app.SetGameMode( WeatherTypingApplication.GameMode.BattleHost );
                }
                else if( ( App.Current as App ).Parameters.ContainsKey( "connect" ) )
                {
                    _app.SetGameMode( WeatherTypingApplication.GameMode.BattleClient );
                }
                // user and color go into the Tmp config values and are applied independently of
                // the chosen mode.
                if( ( App.Current as App ).Parameters.ContainsKey( "user" ) )
                {
                    WeatherTypingConfig.Instance.PlayerNameTmp = ( App.Current as App ).Parameters["user"];
                }
                if( ( App.Current as App ).Parameters.ContainsKey( "color" ) )
                {
                    WeatherTypingConfig.Instance.PlayerColorTmp = new Common.Primitive.Color( ( App.Current as App ).Parameters["color"] );
                }
                _app.InitApp();
            }
            catch( System.Exception e )
            {
                LogWriter.Instance.Out( "MainWindow.InitApp[" + e.Message + "]", LogWriter.LogLevel.Critical );
                error = e.Message;
            }
            // The error is shown only after the try/catch completes; the process exits once the
            // message panel's task finishes.
            if (error != null)
            {
                await _message.Show(error);
                System.Environment.Exit(0);
            }

        }

        void OnClosing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            if( !( App.Current as App ).CanRun )
            {
                return;
            }

            // Window size is saved and the key-array hidden first, which also stores its position,
            // before shutdown starts.
            WeatherTypingConfig.Instance.SizeManager.WindowUpdate( this );
            ShowKeyArray( KeyArrayAction.Hide );

            LogWriter.Instance.Out( "MainWindow:OnClosing start", LogWriter.LogLevel.Info );
            if( _app != null )
            {
                // A running game cannot close synchronously: the close is cancelled and End runs,
                // and EndCallback then destroys the application and closes the window again.
                if( _app.Started )
                {
                    LogWriter.Instance.Out( "MainWindow:Call End", LogWriter.LogLevel.Info );
                    _app.End( EndCallback );
                    e.Cancel = true;
                    LogWriter.Instance.Out( "MainWindow:Close Pending", LogWriter.LogLevel.Info );
                    return;
                }
                // Initialized but not started: DestroyApp is requested and this close goes on;
                // DestroyCallback later calls Close again, which Reclose tolerates.
                if( _app.Initialized )
                {
                    LogWriter.Instance.Out( "MainWindow:Call Destroy", LogWriter.LogLevel.Info );
                    _app.DestroyApp( DestroyCallback );
                }
            }
            // Native cleanup runs on every close that is not cancelled, including the second pass
            // after _app was cleared.
            if( CommonNative.Instance != null )
            {
                CommonNative.Instance.Functions.destroy();
            }

            LogWriter.Instance.Out( "MainWindow:OnClosing end", LogWriter.LogLevel.Info );
        }

        void EndCallback()
        {
            LogWriter.Instance.Out( "MainWindow:EndCallback Start", LogWriter.LogLevel.Info );

            LogWriter.Instance.Out( "MainWindow:Call Destroy", LogWriter.LogLevel.Info );
            // Destroy is called with no callback because Reclose follows directly.
            _app.DestroyApp( null );
            Reclose();

            LogWriter.Instance.Out( "MainWindow:EndCallback End", LogWriter.LogLevel.Info );
        }

        void DestroyCallback()
        {
            LogWriter.Instance.Out( "MainWindow:DestroyCallback start", LogWriter.LogLevel.Info );
            Reclose();
            LogWriter.Instance.Out( "MainWindow:DestroyCallback end", LogWriter.LogLevel.Info );
        }

        void Reclose()
        {
            LogWriter.Instance.Out( "MainWindow:Close again", LogWriter.LogLevel.Info );
            // Clearing _app makes the re-entered OnClosing skip both End and DestroyApp and go
            // straight to native cleanup.
            _app = null;
            // Close is dispatched to the UI thread so it works from whatever thread the callback
            // runs on; an InvalidOperationException from Close is only logged.
            UIDispatcher.UIDispatch(
                () =>
                {
                    try
                    {
                        Close();
                    }
                    catch( System.InvalidOperationException )
                    {
                        LogWriter.Instance.Out( "Close Error", LogWriter.LogLevel.Info );
                    }
                }
            );
        }

        void OnMouseWheel( object sender, MouseWheelEventArgs e )
        {
            // Exact Control only: Ctrl+Shift with the wheel does nothing. A negative delta zooms
            // down, a positive one zooms up, and zero is ignored.
            if( Keyboard.Modifiers == ModifierKeys.Control )
            {
                if( e.Delta < 0 )
                {
                    WeatherTypingConfig.Instance.ZoomDown();
                }
                else if( e.Delta > 0 )
                {
                    WeatherTypingConfig.Instance.ZoomUp();
                }
            }
        }

        void OnKeyDown( object sender, KeyEventArgs e )
        {
            // Keys missing from the map are dropped, and so are all keys when the current page is
            // not an IKeyboardListener, modifier tracking included.
            if( KeyCode.FrameworkKeyMap.ContainsKey( e.Key ) )
            {
                var key = ( _frame.Content as IKeyboardListener );
                if( key == null )
                {
                    return;
                }

                int code = KeyCode.FrameworkKeyMap[e.Key];
                // The two modifier codes are only latched, not forwarded. Example: with Ctrl held,
                // a key mapped to code c reaches the page as c | 0x0800; with Ctrl and Alt held,
                // as c | 0x1800.
                if( code == 0x0800 ) { _ctrl = true; return; }
                if( code == 0x1000 ) { _alt  = true; return; }

                if (_ctrl) { code |= 0x0800; }
                if (_alt ) { code |= 0x1000; }
                key.OnKey( code );
            }
        }

        void OnKeyUp( object sender, KeyEventArgs e )
        {
            if( KeyCode.FrameworkKeyMap.ContainsKey( e.Key ) )
            {
                // Key-ups are not forwarded; they only release the latched modifiers.
                if( !( _frame.Content is IKeyboardListener ) )
                {
                    return;
                }

                int code = KeyCode.FrameworkKeyMap[e.Key];
                if( code == 0x0800 ) { _ctrl = false; return; }
                if( code == 0x1000 ) { _alt  = false; return; }
            }
        }

        void OnDeactivated( object sender, System.EventArgs e )
        {
            // Key-ups for keys released while another window is active never arrive here, so the
            // modifiers are cleared and the application's key state is reset.
            _ctrl = false;
            _alt  = false;
            if( _app != null )
            {
                _app.ResetKey();
            }
        }

        public void InitKeyArray()
        {
            // Needs an initialized _app with a local player; the map follows that player's current
            // input automaton and custom input method.
            _keyarray.CreateMap(_app.GetLocalPlayer().CurrentInputAutomatonBuilder, _app.GetLocalPlayer().CurrentInputMethodCustom);
        }

        public void ShowKeyArray( KeyArrayAction action )
        {
            KeyArrayAction display;
            switch ( action )
            {
                case KeyArrayAction.Switch:
                    // Switch decides from the popup's current state and stores the new visibility
                    // in config; a direct Show or Hide leaves that setting untouched, so hiding on
                    // close keeps the user's choice.
                    if (_keyarray.IsOpen)
                    {
                        display = KeyArrayAction.Hide;
                    }
                    else
                    {
                        display = KeyArrayAction.Show;
                    }
                    WeatherTypingConfig.Instance.IsDisplayKeyArray = !_keyarray.IsOpen;
                    break;
                default:
                    display = action;
                    break;
            }
            switch ( display )
            {
                case KeyArrayAction.Show:
                    if( !_keyarray.IsOpen )
                    {
                        // Reopened at the last saved offsets relative to the main window.
                        _keyarray.PlacementTarget = Application.Current.MainWindow;
                        _keyarray.HorizontalOffset = WeatherTypingConfig.Instance.KeyArrayX;
                        _keyarray.VerticalOffset = WeatherTypingConfig.Instance.KeyArrayY;
                        _keyarray.IsOpen = true;
                    }
                    break;
                case KeyArrayAction.Hide:
                    if( _keyarray.IsOpen )
                    {
                        // Offsets are saved truncated to int before closing, so 120.7 becomes 120.
                        WeatherTypingConfig.Instance.KeyArrayX = (int)_keyarray.HorizontalOffset;
                        WeatherTypingConfig.Instance.KeyArrayY = (int)_keyarray.VerticalOffset;
                        _keyarray.IsOpen = false;
                    }
                    break;
            }
        }

        public async Task Show( string message )
        {
            await _message.Show(message);
        }

        public async Task<MessagePanel.MessageBoxResult>Show(string message, MessagePanel.MessageBoxButton button, MessagePanel.MessageBoxImage image, MessagePanel.MessageBoxResult defaultButton)
        {
            return await _message.Show(message, button, image, defaultButton);
        }

        public async Task<bool> ProxyAuth( string message, CredentialInformation credential )
        {
            var popup = new ProxyAuth();
            popup.Message = message;
            // Fields are prefilled from saved config only when those values are set.
            if( WeatherTypingConfig.Instance.ProxyID != null )
            {
                popup.ID = WeatherTypingConfig.Instance.ProxyID;
            }
            if( WeatherTypingConfig.Instance.ProxyPassword != null )
            {
                popup.Password = WeatherTypingConfig.Instance.ProxyPassword;
            }
            var result = await popup.Show( this, System.Windows.Controls.Primitives.PlacementMode.Center );
            // Credential and saved config are overwritten with whatever the popup holds, even when
            // it was dismissed; only the return value reflects the result, with non-zero meaning
            // true.
            credential.ID = popup.ID;
            // A new SecureString is filled one character at a time from the entered text.
            credential.Password = new System.Security.SecureString();
            string password = popup.Password;
            foreach( var c in password )
            {
                credential.Password.AppendChar( c );
            }
            WeatherTypingConfig.Instance.ProxyID       = popup.ID;
            WeatherTypingConfig.Instance.ProxyPassword = popup.Password;
            return result != 0;
        }

        void OnNavigating( object sender, NavigatingCancelEventArgs e )
        {
            // Back becomes a synthetic Escape key-down routed through the input system, so the
            // window's key handling treats it like pressing Escape, and the frame navigation is
            // cancelled; Forward is simply cancelled.
            switch( e. NavigationMode )
            {
                case NavigationMode.Back:
                    var arg = new KeyEventArgs( Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape );
                    arg.RoutedEvent = Keyboard.KeyDownEvent;
                    System.Windows.Input.InputManager.Current.ProcessInput( arg );
                    e.Cancel = true;
                    break;
                case NavigationMode.Forward:
                    e.Cancel = true;
                    break;
            }
        }
    }
}
