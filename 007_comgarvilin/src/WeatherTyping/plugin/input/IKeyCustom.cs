namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// A player's keys for the named keys of a key filter (IKeyFilter.GetNames).
    /// </summary>
    public interface IKeyCustom
    {
        void SetMappedKey(string name, WTKeyCode key);
        WTKeyCode GetMappedKey(string name);
    }
}
