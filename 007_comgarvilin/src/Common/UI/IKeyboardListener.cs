namespace com.garvilin.Common.UI
{
    /// <summary>
    /// A page or control that takes keys and input-method text. Each returns whether it handled
    /// the input.
    /// </summary>
    public interface IKeyboardListener
    {
        bool OnKey(int key);
        bool OnComposing(string text);
        bool OnCommit(string text);
    }
}
