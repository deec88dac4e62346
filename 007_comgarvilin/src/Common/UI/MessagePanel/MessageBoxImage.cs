namespace com.garvilin.Common.UI.MessagePanel
{
    /// <summary>
    /// The kind of a message.
    /// </summary>
    public enum MessageBoxImage
    {
        Information,
        Warning,
    }
}
