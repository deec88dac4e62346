/*
 * Shares one Resources instance, created by the static constructor and replaceable through its
 * setter.
 */
using com.garvilin.WeatherTyping.Properties;

namespace com.garvilin.WeatherTyping
{
    public class WeatherTypingResources
    {
        public static Resources Resources { get; set; }

        static WeatherTypingResources()
        {
            Resources = new Resources();
        }
    }
}
