using System.Reflection;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// Reads the file version of the assembly that holds App.
    /// </summary>
    public class AppVersion
    {
        public static System.Version GetVersion()
        {
            // Throws if the assembly has no AssemblyFileVersionAttribute; an unparsable value
            // yields null, which callers must handle.
            if (System.Version.TryParse(typeof(WeatherTyping.WTEditor.App).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, out System.Version version))
            {
                return version;
            }
            else
            {
                return null;
            }
        }
    }
}
