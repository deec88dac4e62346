/*
 * Registers a loader with the shared ResourceManager that reads this assembly's resources under
 * the ResourceRoot base name; Init must run before those strings are requested.
 */
using System.Reflection;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.WTEditor.Properties;

namespace com.garvilin.WeatherTyping
{
    public class CommonWTEditor
    {
        public static string ResourceRoot = "com.garvilin.WeatherTyping.WTEditor.Properties.Resources";
        public static void Init()
        {
            ResourceManager.Instance.AddLoader(new ResourceLoaderNET(ResourceRoot, typeof(CommonWTEditor).Assembly));
        }

    }
}
