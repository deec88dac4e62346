/*
 * Interface for objects that receive numeric key codes and report a boolean result.
 */
namespace com.garvilin.WeatherTyping.game
{
    public interface IKeyboardListener
    {
        bool OnKey(int key);
    }
}
