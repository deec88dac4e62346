namespace com.garvilin.Common.Plugin
{
    /// <summary>
    /// What every plugin class tells its loader about itself.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
        string Author { get; }
        int Version { get; }
    }
}
