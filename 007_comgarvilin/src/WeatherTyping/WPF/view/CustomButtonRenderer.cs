/*
 * Restyles Xamarin.Forms buttons on WPF by giving the native control one of four templates from
 * the application resources and removing its native border. The template is chosen by whether the
 * button's background is transparent and whether its corner radius is above zero.
 */
using System.Windows;
using System.Windows.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace com.garvilin.WeatherTyping.WPF.view
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // NewElement is null when the renderer is detached from its button, and nothing is
            // restyled then.
            if (e.NewElement != null)
            {
                // The choice is made once, when the element is attached, so later changes to
                // BackgroundColor or CornerRadius do not pick another template here. E.g.
                // transparent with CornerRadius 4 gives ButtonWithoutBGRadius, and opaque with 0
                // gives ButtonBG.
                if (e.NewElement.BackgroundColor == Xamarin.Forms.Color.Transparent)
                {
                    if (e.NewElement.CornerRadius > 0)
                    {
                        Control.Template = System.Windows.Application.Current.Resources["ButtonWithoutBGRadius"] as System.Windows.Controls.ControlTemplate;
                        // Each of the four branches sets a zero border thickness, so the native
                        // border never shows around any template.
                        Control.BorderThickness = new System.Windows.Thickness(0);
                    }
                    else
                    {
                        Control.Template = System.Windows.Application.Current.Resources["ButtonWithoutBG"] as System.Windows.Controls.ControlTemplate;
                        Control.BorderThickness = new System.Windows.Thickness(0);
                    }
                }
                else
                {
                    if (e.NewElement.CornerRadius > 0)
                    {
                        Control.Template = System.Windows.Application.Current.Resources["ButtonBGRadius"] as System.Windows.Controls.ControlTemplate;
                        Control.BorderThickness = new System.Windows.Thickness(0);
                    }
                    else
                    {
                        Control.Template = System.Windows.Application.Current.Resources["ButtonBG"] as System.Windows.Controls.ControlTemplate;
                        Control.BorderThickness = new System.Windows.Thickness(0);
                    }
                }
            }
        }
    }

}
