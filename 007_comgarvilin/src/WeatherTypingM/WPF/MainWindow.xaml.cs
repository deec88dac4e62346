/*
 * The WPF window that hosts the Xamarin.Forms game: its constructor registers the platform
 * services with DependencyService, loads the App and routes the window's events into
 * WeatherTypingApplication. Key presses and releases are mapped to the common key codes and
 * recorded on the IKeyboard service. Presses also reach the current page as an IKeyboardListener,
 * with Ctrl and Alt bits added from flags kept across events. Closing is cancelled once so the
 * main page can be destroyed asynchronously, then the window closes itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using com.garvilin.Common;
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.WPF.DI;
using com.garvilin.WeatherTyping.WPF.view;
using com.garvilin.WeatherTyping.view.WPF;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(CustomButtonRenderer))]
[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(CustomListViewRenderer))]
[assembly: ExportRenderer(typeof(com.garvilin.Common.UI.GridSplitter), typeof(GridSplitterRenderer))]
[assembly: ExportRenderer(typeof(com.garvilin.Common.UI.ColorPicker), typeof(ColorPickerRenderer))]
[assembly: ExportRenderer(typeof(com.garvilin.WeatherTyping.view.ResultGraph), typeof(ResultGraphRenderer))]

namespace WeatherTypingM.WPF
{
    /// <summary>
    /// The window of the game: it hosts the Xamarin.Forms application and hands it the window's
    /// keys, mouse, focus and closing.
    /// </summary>
    public partial class MainWindow : FormsApplicationPage
    {
        /// <summary>
        /// Set and cleared only by the Ctrl and Alt key events themselves; Deactivated resets the
        /// game's keys but not these flags.
        /// </summary>
        private bool _ctrl;
        private bool _alt;
        /// <summary>
        /// Marks that the main page has been destroyed, so the second Close goes through.
        /// </summary>
        private bool _closed;

        public MainWindow()
        {
            // A second copy of the game shuts down without a window of its own.
            if (!(System.Windows.Application.Current as App).CanRun)
            {
                return;
            }
            InitializeComponent();
            Forms.Init();

            // The services are registered after Forms.Init and before LoadApplication, so they are
            // in place before the App is loaded.
            DependencyService.Register<IKeyboard, com.garvilin.WeatherTyping.WPF.DI.Keyboard>();
            DependencyService.Register<IMouse, com.garvilin.WeatherTyping.WPF.DI.Mouse>();
            DependencyService.Register<IFilePicker, FilePicker>();
            DependencyService.Register<ILanguage, Language>();
            DependencyService.Register<IAppVersion, AppVersion>();
            DependencyService.Register<IWindowOperation, WindowOperation>();
            DependencyService.Register<IPluginLoader, PluginLoader>();

            LoadApplication(new com.garvilin.WeatherTyping.App());

            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;
            MouseMove += (sender, e) =>
            {
                var pt = e.GetPosition(this);
                WeatherTypingApplication.Instance?.OnMouseMove(new com.garvilin.Common.Primitive.Point(pt.X, pt.Y));
            };
            // The flag is true only when Ctrl alone is held, since Modifiers must equal Control
            // exactly; Ctrl with Shift gives false.
            MouseWheel += (sender, e) => WeatherTypingApplication.Instance?.OnWheel(e.Delta, System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control);
            // Losing focus resets the game's keys, since releases made while another window is
            // active never arrive here.
            Deactivated += (sender, e) => WeatherTypingApplication.Instance?.ResetKey();
            Closing += OnClosing;
        }

        /// <summary>
        /// A press goes to the game's keyboard and to the current page, with the Ctrl and Alt
        /// bits of the keys held.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed with Alt arrive as Key.System with the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Keys missing from the map are neither recorded nor passed on.
            if (!KeyCodeWPF.FrameworkKeyMap.ContainsKey(key))
            {
                return;
            }
            int code = KeyCodeWPF.FrameworkKeyMap[key];
            DependencyService.Get<IKeyboard>().AddKeys(new CommonNative.KeyData { VirtualKey = (com.garvilin.Common.Util.KeyCode)code, Pressed = true });
            // Ctrl and Alt only set their flags and are not sent to the page themselves.
            if (code == KeyCode.Ctrl) { _ctrl = true; return; }
            if (code == KeyCode.Alt) { _alt = true; return; }
            // For example, a key held with Ctrl reaches the page as its code OR KeyCode.Ctrl.
            if (_ctrl) { code |= KeyCode.Ctrl; }
            if (_alt) { code |= KeyCode.Alt; }
            // Only the current page of a NavigationPage that implements IKeyboardListener gets the
            // key; otherwise it goes nowhere.
            var page = (Xamarin.Forms.Application.Current.MainPage as NavigationPage)?.CurrentPage as IKeyboardListener;
            page?.OnKey(code);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (!KeyCodeWPF.FrameworkKeyMap.ContainsKey(key))
            {
                return;
            }
            int code = KeyCodeWPF.FrameworkKeyMap[key];
            // Releases are recorded on the keyboard service but never sent to the page.
            DependencyService.Get<IKeyboard>().AddKeys(new CommonNative.KeyData { VirtualKey = (com.garvilin.Common.Util.KeyCode)code, Pressed = false });
            if (code == KeyCode.Ctrl) { _ctrl = false; }
            if (code == KeyCode.Alt) { _alt = false; }
        }

        /// <summary>
        /// The close waits for the game to end and be destroyed, then closes the window again.
        /// </summary>
        private async void OnClosing(object sender, CancelEventArgs e)
        {
            if (_closed)
            {
                return;
            }
            // The first close is cancelled; once Destroy completes, _closed lets the repeated
            // Close through.
            e.Cancel = true;
            await (Xamarin.Forms.Application.Current.MainPage as com.garvilin.WeatherTyping.MainPage).Destroy();
            _closed = true;
            Close();
        }
    }
}
