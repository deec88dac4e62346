namespace com.garvilin.Common.UI.MessagePanel
{
    /// <summary>
    /// The answer to a message: OK (also Yes) or Cancel (also No).
    /// </summary>
    public enum MessageBoxResult
    {
        OK,
        Cancel,
    }
}
