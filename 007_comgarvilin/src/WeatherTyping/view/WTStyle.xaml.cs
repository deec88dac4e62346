/*
 * Code-behind for a Xamarin.Forms resource dictionary whose XAML is compiled at build time.
 */
namespace com.garvilin.WeatherTyping.view {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WTStyle : ResourceDictionary
    {
        public WTStyle()
        {
            // Loads the resources declared in the paired XAML, so it must run on construction.
            InitializeComponent();
        }
    }
}
