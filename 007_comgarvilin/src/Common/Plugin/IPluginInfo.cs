namespace com.garvilin.Common.Plugin
{
    /// <summary>
    /// One class of each plugin module names the module's author; the loader checks the module's
    /// signature against that author's key.
    /// </summary>
    public interface IPluginInfo
    {
        string Author { get; }
    }
}
