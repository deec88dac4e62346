/*
 * Page with a lazily created shared instance that records whether it has appeared. Reconstruct
 * drops the cached page, so the next Instance call builds a fresh one, which starts with
 * IsInitialized false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageEmpty : ContentPage
    {
        private static PageEmpty _instance;
        public bool IsInitialized { get; set; } = false;
        public static void Reconstruct()
        {
            _instance = null;
        }
        public static PageEmpty Instance()
        {
            if (_instance == null)
            {
                _instance = new PageEmpty();
            }
            return _instance;
        }
        public PageEmpty()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set on appearance and never reset on this instance.
            IsInitialized = true;
        }
    }
}
