namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// A keyboard as named by an input filter or a player: author, name and version.
    /// </summary>
    public class InputKeyboard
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
