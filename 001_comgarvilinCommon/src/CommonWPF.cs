using com.garvilin.Common.Resource;

namespace com.garvilin.Common
{
    /// <summary>
    /// Registers the shared library's resources (embedded in Common) with the resource manager.
    /// </summary>
    public class CommonWPF
    {
        /// <summary>
        /// Call once at startup, before any GetString lookup that relies on these resources, such
        /// as the MIDI error messages.
        /// </summary>
        public static void Init()
        {
            ResourceManager.Instance.AddLoader(new ResourceLoaderNET(ResourceRoot, typeof(Common).Assembly));
        }

        /// <summary>
        /// Resource root name passed to ResourceLoaderNET. It must match the embedded resource name
        /// for lookups to succeed.
        /// </summary>
        public static string ResourceRoot = "com.garvilin.Common.Properties.Resources";
    }
}
