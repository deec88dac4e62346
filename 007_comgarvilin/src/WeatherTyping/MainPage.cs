/*
 * Hosts the app's navigation and message boxes. It shows a new page by popping the current one and
 * pushing the next, and registers itself as the navigator for the application and the lobby. Init
 * builds the native layer, the window size, the application singleton and the lobby in that order,
 * then shows any failure in a dialog. Destroy saves settings and tears those pieces down in
 * reverse. ProxyAuth turns a page's credential popup into an answer that can be awaited.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping
{
    /// <summary>
    /// MainPage
    /// </summary>
    public class MainPage : NavigationPage, Common.UI.INavigator
    {
        /// <summary>
        /// Set only inside Init once the application object exists, so Destroy uses null to tell
        /// that Init never got that far and skips saving settings and ending the app.
        /// </summary>
        WeatherTypingApplication _app;
        /// <summary>
        /// Type of the first page ever passed to NavigateNext; while a page of that type is shown,
        /// Back is left to the platform instead of becoming Escape.
        /// </summary>
        Type _top;
        /// <summary>
        /// MainPage
        /// </summary>
        /// <param name="root"></param>
        public MainPage(Page root) : base(root)
        {
        }
        /// <summary>
        /// Returning true tells the platform the press was handled, so on every page but the top
        /// one Back never leaves the app and acts as Escape instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.GetType() == _top)
            {
                // False hands the press back to the platform's default handling.
                return false;
            }
            else
            {
                // Pages that listen for keys get Escape directly; others get a simulated Escape
                // press through the keyboard service.
                if (CurrentPage as Common.UI.IKeyboardListener != null)
                {
                    (CurrentPage as Common.UI.IKeyboardListener).OnKey(Common.IO.KeyCode.Escape);
                }
                else
                {

                    // The null-conditional call means no Escape is sent at all when no keyboard
                    // service is registered.
                    DependencyService.Get<Common.DI.IKeyboard>()?.AddKeys(
                        new Common.CommonNative.KeyData
                        {
                            VirtualKey = Common.Util.KeyCode.Escape,
                            Pressed = true,
                        });
                }
            }
            
            return true;
        }
        public void NavigateNext(Page state)
        {
            // Only the first call records the type, so later pages never change which page counts
            // as the top.
            if(_top == null)
            {
                _top = state.GetType();
            }
            // Navigation is queued on the main thread and this method returns before it finishes;
            // failures are logged, not passed back to the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Popping before pushing keeps the stack from growing by one page on every
                    // navigation.
                    await PopAsync(false);
                    await PushAsync(state, false);
                }
                catch (Exception ex)
                {
                    LogWriter.Instance.Out("NavigateNext[" + ex.Message + "] [" + ex.StackTrace + "]", LogWriter.LogLevel.Error);
                }
            });
        }
        /// <summary>
        /// Does the same pop-then-push as NavigateNext but never touches the top page type, and
        /// logs only the message without the stack trace.
        /// </summary>
        public void NavigateBack(Page state)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await PopAsync(false);
                    await PushAsync(state, false);
                }
                catch (Exception ex)
                {
                    LogWriter.Instance.Out("NavigateBack[" + ex.Message + "]", LogWriter.LogLevel.Error);
                }
            });
        }
        public async Task Init()
        {
            // Holds the failure message so the dialog is shown after the catch block has finished.
            string error = null;
            try
            {
                // Any exception in this block skips every later step; for example, a failure in
                // InitApp leaves the lobby uninitialized and OnAuthorize unset.
                Common.CommonNative.Instance = new Common.CommonNative();
                Common.CommonNative.Instance.Initialize();
                Common.CommonNative.Instance.Functions.create();

                WeatherTypingConfig.Instance.SizeManager.WindowInit(this);

                WeatherTypingApplication.Instance = new WeatherTypingApplication();
                _app = WeatherTypingApplication.Instance;
                _app.SetNavigator(this);
                Lobby.LobbyCS.Navigator = this;

                // The replay mode is set before InitApp runs, so InitApp already sees it; the key
                // only needs to be present, its value is not read.
                if(((Xamarin.Forms.Application.Current as App).Parameters.ContainsKey("replay")))
                    _app.SetGameMode(WeatherTypingApplication.GameMode.Replay);
                await _app.InitApp();
                await Lobby.Utility.Instance.Init();

                // From here on the lobby calls ProxyAuth whenever it needs proxy credentials.
                Lobby.Utility.Instance.OnAuthorize = ProxyAuth;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("MainWindow.InitApp[" + ex.Message + ":" + ex.StackTrace + "]", LogWriter.LogLevel.Error);
                error = ex.Message;
            }
            if(error != null)
            {
                await Show(error);
            }
        }
        public async Task Destroy()
        {
            // The window size and the settings are saved before anything is torn down; the
            // settings only once Init has read them.
            WeatherTypingConfig.Instance.SizeManager.WindowUpdate(this);
            // Settings are written only when Init created the application, since only then were
            // they read.
            if (_app != null)
            {
                await WeatherTypingConfig.Instance.WriteConfig();
                await Lobby.game.LobbyConfig.Instance.WriteConfig();
            }

            LogWriter.Instance.Out("MainWindow:Destroy start", LogWriter.LogLevel.Info);
            if (_app != null)
            {
                // End runs only for a started app and DestroyApp only for an initialized one, so a
                // partly finished Init is still torn down without calling steps that never ran.
                if (_app.Started)
                {
                    await _app.End();
                }
                if (_app.Initialized)
                {
                    _app.DestroyApp();
                }
            }
            Lobby.Utility.Instance.Destroy();
            // The native layer goes last and is cleared, so a second Destroy call skips it.
            if (Common.CommonNative.Instance != null)
            {
                Common.CommonNative.Instance.Functions.destroy();
                Common.CommonNative.Instance = null;
            }
            LogWriter.Instance.Out("MainWindow:Destroy end", LogWriter.LogLevel.Info);
        }
        public bool IsShowMessage
        {
            get; set;
        } 
        /// <summary>
        /// DisplayAlert completes when the dialog closes, so IsShowMessage is true for exactly as
        /// long as the dialog is open.
        /// </summary>
        public async Task Show(string message)
        {
            IsShowMessage = true;
            await DisplayAlert(ResourceManager.Instance.GetString("Title"), message, ResourceManager.Instance.GetString("ButtonOK"));
            IsShowMessage = false;
        }
        public async Task<Common.UI.MessagePanel.MessageBoxResult> Show(string message, Common.UI.MessagePanel.MessageBoxButton button, Common.UI.MessagePanel.MessageBoxImage image, Common.UI.MessagePanel.MessageBoxResult defaultButton)
        {
            // A plain OK box reuses the single-button dialog; every other button value shows OK
            // and Cancel, and the answer is reported only as OK or Cancel.
            if (button == Common.UI.MessagePanel.MessageBoxButton.OK)
            {
                await Show(message);
                return Common.UI.MessagePanel.MessageBoxResult.OK;
            }
            else
            {
                IsShowMessage = true;
                bool result = await DisplayAlert(ResourceManager.Instance.GetString("Title"), message, ResourceManager.Instance.GetString("ButtonOK"), ResourceManager.Instance.GetString("ButtonCancel"));
                IsShowMessage = false;
                return result ? Common.UI.MessagePanel.MessageBoxResult.OK : Common.UI.MessagePanel.MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Returns false at once when the current page cannot supply a popup; otherwise the task
        /// completes only when the popup's OnClose runs, carrying the popup's result.
        /// </summary>
        public async Task<bool> ProxyAuth(string message, Common.Net.HTTP.CredentialInformation credential)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (CurrentPage is Common.Net.IAuth)
            {
                Common.Net.ProxyAuth popup = (CurrentPage as Common.Net.IAuth).GetProxyAuth();
                popup.Message = message;
                // Saved proxy credentials pre-fill the popup; a null value leaves the popup's own
                // field as it is.
                if (WeatherTypingConfig.Instance.ProxyID != null)
                {
                    popup.ID = WeatherTypingConfig.Instance.ProxyID;
                }
                if (WeatherTypingConfig.Instance.ProxyPassword != null)
                {
                    popup.Password = WeatherTypingConfig.Instance.ProxyPassword;
                }
                popup.IsOpen = true;
                popup.OnClose = (result) =>
                {
                    // Whatever the popup holds at close is copied into the request's credential
                    // and the settings, whether the result is true or false.
                    credential.ID = popup.ID;
                    credential.Password = popup.Password;
                    WeatherTypingConfig.Instance.ProxyID = popup.ID;
                    WeatherTypingConfig.Instance.ProxyPassword = popup.Password;
                    tcs.SetResult(result);
                };
            }
            else
            {
                tcs.SetResult(false);
            }
            return await tcs.Task;
        }
    }
}
