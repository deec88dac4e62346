namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// One key of an input method's layout: the key code with its modifier bits and the character
    /// it types.
    /// </summary>
    public class KeyMap
    {
        public int PhysicalKey { get; set; }
        public int VirtualKey { get; set; }
    }
}
