/*
 * Holds the data for one plugin type: module, type and interface names, display name, author,
 * integer version and an object instance.
 */
namespace com.garvilin.WeatherTyping.plugin
{
    public class TypeInfo
    {
        public string Module { get; set; }
        public object Instance { get; set; }
        public string TypeName { get; set; }
        public string InterfaceName { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public int Version { get; set; }
    }
}
