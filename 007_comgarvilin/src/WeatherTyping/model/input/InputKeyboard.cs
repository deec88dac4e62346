namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// A keyboard as named by an input filter or a player: author, name and version. The plugin
    /// domain holds references to the host's (InputFilterDefaultV1.SupportedKeyboard).
    /// </summary>
    public class InputKeyboard : System.MarshalByRefObject
    {
        public string ID
        {
            get { return Author + ":" + Name + ":" + Version; }
        }
        public string Name { get; set; }
        public string Author { get; set; }
        public int Version { get; set; }
    }
}
