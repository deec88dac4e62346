/*
 * Code-behind for a resource dictionary whose XAML is compiled; the constructor loads it through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkStyle : ResourceDictionary {
        public DarkStyle() {
            InitializeComponent();
        }
    }
}
