/*
 * Callback contract that receives a touched CommandItem.Kind and answers with a bool.
 */
using com.garvilin.WeatherTyping.viewmodel;
namespace com.garvilin.WeatherTyping.game
{
    public interface ITouchListener
    {
        bool OnTouch(CommandItem.Kind item);
    }
}
