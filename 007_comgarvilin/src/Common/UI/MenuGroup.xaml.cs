/*
 * Code-behind for the group view that only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuGroupUI : ContentView
    {
        public MenuGroupUI()
        {
            InitializeComponent();
        }
    }
}
