/*
 * Main editor window: it hosts a frame that shows one page at a time, starts the native component
 * once the window is loaded, and coordinates shutdown with the main page. On load it initializes
 * CommonNative and opens PageMain, and any failure there ends the process. On close it cancels the
 * first request and asks PageMain to end. If that succeeds, it saves the window size, destroys the
 * native component and closes again. Other code uses Instance to show information, warning, error
 * and progress messages through the window's message panel and progress popup.
 */
namespace com.garvilin.WeatherTyping.WTEditor {
    using com.garvilin.Common;
    using com.garvilin.Common.Log;
    using com.garvilin.Common.Resource;
    using com.garvilin.Common.UI.WPF;
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Navigation;
    using com.garvilin.WeatherTyping.WTEditor.view;

    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>終了処理中</summary>
        private bool _closing = false;

        /// <summary>インスタンス</summary>
        public static MainWindow Instance {
            get {
                // The "as" casts yield null when the current application's main window is not a
                // MainWindow.
                return (System.Windows.Application.Current as App).MainWindow as MainWindow;
            }
        }
        /// <summary>コンストラクタ</summary>
        public MainWindow() {
            // When the app cannot run, the constructor returns before InitializeComponent, so the
            // window has no content and _frame, _message and _progress stay null.
            if (!(System.Windows.Application.Current as App).CanRun) {
                return;
            }
            this.InitializeComponent();
            // XAML bindings resolve against the window's own properties.
            this.DataContext = this;
            WTEditorConfig.Instance.SizeManager.WindowInit(this);
        }

        /// <summary>ページのナビゲート</summary>
        public void Navigate(Page page) {
            // Invoke runs synchronously on the UI thread, so Navigate can be called from any
            // thread and returns after the navigation has started.
            this.Dispatcher.Invoke(() => {
                // Clearing the journal keeps earlier pages from piling up in the back history.
                while(this._frame.CanGoBack) {
                    this._frame.RemoveBackEntry();
                }
                this._frame.Navigate(page);
            });
        }

        /// <summary>読み込み完了</summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            string errorMessage = null;
            try {
                //環境初期化
                CommonNative.Instance = new CommonNative();
                CommonNative.Instance.Initialize();
                //コンポーネント初期化
                var source = PresentationSource.FromVisual(this) as HwndSource;
                long result = CommonNative.Instance.Functions.create(source.Handle);
                // Any nonzero result counts as failure and is logged in hex; for example, 255 logs
                // "MainWindow:InitApp:ff".
                if (result != 0) {
                    LogWriter.Instance.Out($"MainWindow:InitApp:{result:x}");
                    throw new Exception(ResourceManager.Instance.GetString("ErrorInitApp"));
                }
                //起動ページを開く
                this.Navigate(PageMain.Instance());
            } catch(Exception ex) {
                LogWriter.Instance.Out($"MainWindow.InitApp[{ex.Message}]");
                errorMessage = ex.Message;
                System.Windows.MessageBox.Show(this, errorMessage);
                // Any startup failure ends the process with a failure exit code once the error has
                // been shown and dismissed.
                Environment.Exit(1);
            }
        }
        
        /// <summary>終了処理</summary>
        private async void OnClosing(object sender, CancelEventArgs e) {
            if (this._closing) {
                return;
            }
            // The first close request is cancelled so that PageMain's asynchronous End can finish
            // first. When End succeeds, the Close call below re-enters this handler with _closing
            // set, so it returns without cancelling and the window actually closes.
            e.Cancel = true;
            this._closing = true;
            await this.Dispatcher.InvokeAsync<Task>(async() => {
                // If End returns false, the window stays open and the flag reset below lets a
                // later close request try again.
                if (await PageMain.Instance().End()) {
                    WTEditorConfig.Instance.SizeManager.WindowUpdate(this);
                    // The null check plus clearing the instance makes destroy run at most once.
                    if (CommonNative.Instance != null) {
                        CommonNative.Instance.Functions.destroy();
                        CommonNative.Instance = null;
                    }
                    this.Close();
                }
                this._closing = false;
            });
        }

        /// <summary>遷移</summary>
        private void OnNavigating(object sender, NavigatingCancelEventArgs e) {
            switch (e.NavigationMode) {
                case NavigationMode.Back:
                    // A back navigation is turned into a synthetic Escape key press and routed
                    // through the input manager, so the pages handle it as Escape. The navigation
                    // itself is cancelled, and other navigation modes pass through unchanged.
                    var eventArg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape);
                    eventArg.RoutedEvent = Keyboard.KeyDownEvent;
                    InputManager.Current.ProcessInput(eventArg);
                    e.Cancel = true;
                    break;
                case NavigationMode.Forward:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>情報を表示</summary>
        public Task ShowInformation(string message) {
            return UIDispatcherAsync<Task>.UIDispatchAsync(async () => {
                // The dialog shows a single OK button, which is also the default.
                await this.Show(message, MessagePanel.MessageBoxButton.ok, MessagePanel.MessageBoxImage.information, MessagePanel.MessageBoxResult.ok);
            });
        }

        /// <summary>警告を表示</summary>
        public Task<Boolean> ShowWarning(string message) {
            return UIDispatcherAsync<Task<Boolean>>.UIDispatchAsync(async () => {
                var result = await this.Show(message, MessagePanel.MessageBoxButton.okCancel, MessagePanel.MessageBoxImage.warning, MessagePanel.MessageBoxResult.ok);
                // Only OK yields true; Cancel or any other result yields false.
                return result == MessagePanel.MessageBoxResult.ok;
            });
        }
        /// <summary>エラーを表示</summary>
        public void ShowError(string message) {
            // The caller does not wait for the error to be dismissed, because the dispatched task
            // is not returned.
            UIDispatcher.UIDispatch(async () => {
                await this.Show(message);
            });
        }
        /// <summary>メッセージを表示</summary>
        private async Task Show(string message) {
            await this._message.Show(message);
        }
        /// <summary>問い合わせを表示</summary>
        private async Task<MessagePanel.MessageBoxResult> Show(string message, MessagePanel.MessageBoxButton button, MessagePanel.MessageBoxImage image, MessagePanel.MessageBoxResult defaultButton) {
            return await this._message.Show(message, button, image, defaultButton);
        }

        /// <summary>進捗を表示</summary>
        public void ShowProgress(string message) {
            this._progress.Message = message;
            // The popup is centred over this window and stays open until HideProgress. Calling
            // ShowProgress again only replaces the message.
            this._progress.PlacementTarget = this;
            this._progress.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            this._progress.IsOpen = true;
        }

        /// <summary>進捗を非表示</summary>
        public void HideProgress() {
            this._progress.IsOpen = false;
        }
    }
}
