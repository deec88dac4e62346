/*
 * Registers a loader for this assembly's embedded resources with the shared ResourceManager,
 * keeping it in a static field so that Init can be called again and Destroy can unregister it.
 */
using System.Reflection;
using com.garvilin.Common.Resource;

namespace com.garvilin.CommonWT
{
    public class CommonWT
    {
        private static ResourceLoader _loader = null;
        /// <summary>
        /// Read only when Init runs, so a change takes effect at the next Init.
        /// </summary>
        public static string ResourceRoot = "com.garvilin.CommonWT.Properties.Resources";

        public static void Init()
        {
            // A repeated Init first unregisters the previous loader, so only one loader from this
            // class stays registered.
            if (_loader !=  null)
            {
                Destroy();
            }

            _loader = new ResourceLoaderNET(ResourceRoot, typeof(CommonWT).GetTypeInfo().Assembly);
            ResourceManager.Instance.AddLoader(_loader);
        }

        public static void Destroy()
        {
            ResourceManager.Instance.RemoveLoader(_loader);
            _loader = null;
        }
    }
}
