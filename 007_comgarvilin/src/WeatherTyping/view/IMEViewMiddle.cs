/*
 * Empty content view type with no members beyond ContentView's own.
 */
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public class IMEViewMiddle : ContentView { }
}
