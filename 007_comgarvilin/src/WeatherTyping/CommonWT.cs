/*
 * Registers a .NET resource loader for this assembly's resources under the module name common_wt;
 * Init must run before any lookup through that module.
 */
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping
{
    public class CommonWT
    {
        public static string ResourceModule    = "common_wt";
        public static string ResourceRoot      = "com.garvilin.WeatherTyping.Properties.Resources";

        public static void Init()
        {
            ResourceManager.Instance.AddLoader( ResourceModule, new ResourceLoaderNET( ResourceRoot, typeof( CommonWT ).Assembly ) );
        }
    }
}
