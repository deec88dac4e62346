/*
 * Interface for objects that can switch the shown WPF Page.
 */
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.game
{
    public interface INavigator
    {
        void Navigate(Page state);
    }
}
