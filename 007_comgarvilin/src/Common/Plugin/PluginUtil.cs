using System;

namespace com.garvilin.Common.Plugin
{
    /// <summary>
    /// Created inside the plugin domain by the loader before any plugin is loaded there.
    /// </summary>
    public class PluginUtil : MarshalByRefObject
    {
        /// <summary>
        /// Registers this library's resources in the plugin domain, whose statics are its own.
        /// </summary>
        public void Initialize()
        {
            Common.Init();
        }
    }
}
