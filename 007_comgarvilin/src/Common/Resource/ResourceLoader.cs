using System.Globalization;

namespace com.garvilin.Common.Resource
{
    /// <summary>
    /// One source of localized strings registered with ResourceManager.
    /// </summary>
    public abstract class ResourceLoader
    {
        /// <summary>
        /// Returns null when this source has no value for the key.
        /// </summary>
        public abstract string GetString(string key, CultureInfo culture);
    }
}
