namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// One key of an input method's layout: the key code with its modifier bits and the character
    /// it types. Handed to the plugin domain by value.
    /// </summary>
    [System.Serializable]
    public class KeyMap
    {
        public int PhysicalKey { get; set; }
        public int VirtualKey { get; set; }
    }
}
