/*
 * Reports the program's version by reading the file version attribute of the assembly that holds
 * the WPF App type and parsing it into a Version.
 */
using com.garvilin.Common.DI;
using System;
using System.Reflection;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class AppVersion : com.garvilin.Common.DI.IAppVersion
    {
        public Version GetVersion()
        {
            var assembly = typeof(WeatherTypingM.WPF.App).GetTypeInfo().Assembly;
            AssemblyFileVersionAttribute version = (AssemblyFileVersionAttribute)assembly.GetCustomAttribute(typeof(AssemblyFileVersionAttribute));
            // Null is returned when the attribute text is not a valid version, e.g. "1.2.3" parses
            // but "1.2-beta" does not.
            if (Version.TryParse(version.Version, out Version ver))
            {
                return ver;
            }
            return null;
        }
    }
}
