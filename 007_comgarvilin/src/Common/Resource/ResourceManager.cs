using System.Collections.Generic;
using System.Globalization;

namespace com.garvilin.Common.Resource
{
    /// <summary>
    /// The strings of every registered library, looked up by key in the current language.
    /// Loaders added under a module name answer the module form of GetString first.
    /// </summary>
    public class ResourceManager : System.MarshalByRefObject
    {
        /// <summary>
        /// In the plugin domain, the host's (PluginUtil.Initialize).
        /// </summary>
        public static ResourceManager Instance { get; internal set; } = new ResourceManager();

        private readonly List<(string module, ResourceLoader loader)> _loaders = new List<(string, ResourceLoader)>();
        private CultureInfo _culture;

        public void AddLoader(ResourceLoader loader)
        {
            AddLoader(null, loader);
        }

        public void AddLoader(string module, ResourceLoader loader)
        {
            lock (_loaders)
            {
                _loaders.Add((module, loader));
            }
        }

        public void RemoveLoader(ResourceLoader loader)
        {
            lock (_loaders)
            {
                _loaders.RemoveAll(x => x.loader == loader);
            }
        }

        public void SetLanguage(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// The culture passed to SetLanguage; null until a language is set.
        /// </summary>
        public CultureInfo Language
        {
            get { return _culture; }
        }

        public string GetString(string key)
        {
            return GetString(key, (CultureInfo)null);
        }

        public string GetString(string key, CultureInfo culture)
        {
            return GetString(null, key, culture);
        }

        public string GetString(string module, string key, CultureInfo culture = null)
        {
            culture = culture ?? _culture;
            lock (_loaders)
            {
                if (module != null)
                {
                    foreach (var (m, loader) in _loaders)
                    {
                        if (m == module)
                        {
                            var s = loader.GetString(key, culture);
                            if (s != null) return s;
                        }
                    }
                }
                foreach (var (m, loader) in _loaders)
                {
                    var s = loader.GetString(key, culture);
                    if (s != null) return s;
                }
            }
            return null;
        }
    }
}
