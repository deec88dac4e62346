/*
 * A popup bound to itself, whose _magnitude Minimum is raised to 0.2 by Init and lowered to 0 by
 * Destroy. Show opens or closes the popup through IsOpen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomTool : Popup
    {
        public ZoomTool()
        {
            InitializeComponent();
            BindingContext = this;
        }

        public void Init()
        {
            _magnitude.Minimum = 0.2;
        }

        public void Destroy()
        {
            _magnitude.Minimum = 0;
        }

        public void Show(bool show)
        {
            IsOpen = show;
        }
    }
}
