namespace com.garvilin.Common.UI.MessagePanel
{
    /// <summary>
    /// The buttons a message shows.
    /// </summary>
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
    }
}
