using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.DI;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;
using com.garvilin.Lobby.view;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The first page: the game's modes (single play, against the CPU, battles through the
    /// lobby), the records, the preferences, the end, and the links of the game.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageTitle : ContentPage, IKeyboardListener
    {
        private static PageTitle _instance;

        public static PageTitle Instance()
        {
            if (_instance == null)
            {
                _instance = new PageTitle();
            }
            return _instance;
        }

        /// <summary>
        /// Drops the page, so that the next Instance call builds it in the current language.
        /// </summary>
        public static void Reconstruct()
        {
            _instance = null;
        }

        /// <summary>
        /// The version of the program, when the platform tells it.
        /// </summary>
        public string Version
        {
            get
            {
                var version = DependencyService.Get<IAppVersion>()?.GetVersion();
                return version == null ? "" : ResourceManager.Instance.GetString("VersionPrefix") + version.ToString();
            }
        }

        private PageTitle()
        {
            InitializeComponent();
            BindingContext = this;
        }

        private void OnSingle(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            GameInfo.Instance.Single();
        }

        private void OnCPU(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            GameInfoWeatherTyping.Start(WeatherTypingApplication.GameMode.CPU, false, "localhost", null, false);
        }

        private void OnBattle(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.NavigateNext(PageMain.Instance());
        }

        private void OnRecord(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.NavigateNext(PageRanking.Instance());
        }

        private void OnPreference(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.NavigateNext(PagePreference.Instance());
        }

        /// <summary>
        /// Asks the platform to end the program; its host tears the game down.
        /// </summary>
        private void OnEnd(object sender, EventArgs e)
        {
            Application.Current.Quit();
        }

        /// <summary>
        /// Opens the address the resource key in the button's CommandParameter names.
        /// </summary>
        private void OnLink(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(ResourceManager.Instance.GetString((string)(sender as Button).CommandParameter)));
        }

        public bool OnKey(int key)
        {
            // Escape on the title page ends nothing; the other pages go back to it.
            return false;
        }

        public bool OnComposing(string text)
        {
            return false;
        }

        public bool OnCommit(string text)
        {
            return false;
        }
    }
}
