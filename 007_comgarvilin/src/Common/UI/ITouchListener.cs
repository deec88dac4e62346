namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Takes a touched command, given by its number, and returns whether it was taken.
    /// </summary>
    public interface ITouchListener
    {
        bool OnTouch(int target);
    }
}
