namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// Key codes of a keyboard's keys that stand for no key.
    /// </summary>
    public static class InputKeyCode
    {
        public const int NoDefine = 0;
    }
}
