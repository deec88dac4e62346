/*
 * Code-behind for a compiled XAML resource dictionary whose constructor loads its entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Lobby.view {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LobbyStyle : ResourceDictionary {
		public LobbyStyle() {
			InitializeComponent();
		}

	}
}
