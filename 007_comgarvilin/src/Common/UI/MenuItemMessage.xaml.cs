using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemMessageUI : ContentView
    {
        /// <summary>
        /// A message line; all content comes from its XAML.
        /// </summary>
        public MenuItemMessageUI()
        {
            InitializeComponent();
        }
    }
}
