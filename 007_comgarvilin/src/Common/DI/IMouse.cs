namespace com.garvilin.Common.DI
{
    /// <summary>
    /// Shows or hides the platform's mouse pointer.
    /// </summary>
    public interface IMouse
    {
        bool IsShowMouse { get; set; }
    }
}
