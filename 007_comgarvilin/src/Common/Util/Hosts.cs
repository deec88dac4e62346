namespace com.garvilin.Common.Util
{
    /// <summary>
    /// The web server the programs talk to; the game's /server switch sets its name.
    /// </summary>
    public static class Hosts
    {
        public static string ServerName { get; set; } = "garvilin.example";

        public static string ServerURL
        {
            get { return "http://" + ServerName + "/"; }
        }
    }
}
