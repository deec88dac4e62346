using System.Globalization;
using System.Reflection;

namespace com.garvilin.Common.Resource
{
    /// <summary>
    /// Reads the strings of an embedded .resources root (a .resx compiled into the assembly).
    /// </summary>
    public class ResourceLoaderNET : ResourceLoader
    {
        private readonly System.Resources.ResourceManager _manager;

        public ResourceLoaderNET(string root, Assembly assembly)
        {
            _manager = new System.Resources.ResourceManager(root, assembly);
        }

        public override string GetString(string key, CultureInfo culture)
        {
            try
            {
                return _manager.GetString(key, culture);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
