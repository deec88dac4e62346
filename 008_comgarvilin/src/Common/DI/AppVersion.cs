using System.Reflection;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// Reads the file version of the assembly that holds App. The editor registers it as the
    /// IAppVersion that ResourceExtractor asks for.
    /// </summary>
    public class AppVersion : IAppVersion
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

        System.Version IAppVersion.GetVersion()
        {
            return GetVersion();
        }
    }
}
