using System;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin.main
{
    /// <summary>
    /// The author of this module, for the loader's signature check.
    /// </summary>
    public class PluginInfo : MarshalByRefObject, IPluginInfo, IPlugin
    {
        public string Name => "WeatherTypingPlugin";
        public string Author => "WeatherTyping Project";
        public int Version => 1;
    }
}
