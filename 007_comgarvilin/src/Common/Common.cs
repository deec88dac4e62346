using System.Reflection;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common
{
    /// <summary>
    /// Registers this library's resources with the shared resource manager, as CommonWT.Init
    /// does for its own.
    /// </summary>
    public class Common
    {
        private static ResourceLoader _loader = null;

        /// <summary>
        /// Read only by Init, so a change applies from the next Init.
        /// </summary>
        public static string ResourceRoot = "com.garvilin.Common.Properties.Resources";

        public static void Init()
        {
            // Shift_JIS word lists and score files need the code-page encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            if (_loader != null)
            {
                ResourceManager.Instance.RemoveLoader(_loader);
            }
            _loader = new ResourceLoaderNET(ResourceRoot, typeof(Common).GetTypeInfo().Assembly);
            ResourceManager.Instance.AddLoader(_loader);
        }
    }
}
