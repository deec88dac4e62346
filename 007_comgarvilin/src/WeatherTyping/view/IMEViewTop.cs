/*
 * Empty Xamarin.Forms ContentView subclass with no members of its own.
 */
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public class IMEViewTop:ContentView
    {
    }
}
