namespace com.garvilin.WeatherTyping.plugin.helper
{
    /// <summary>
    /// The game's protocol version, kept up to date by VersionWeatherTyping for plugins to read.
    /// </summary>
    public static class VersionHelper
    {
        public static int WTVersion { get; set; }
    }
}
