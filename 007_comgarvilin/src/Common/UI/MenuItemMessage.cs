namespace com.garvilin.Common.UI
{
    /// <summary>
    /// A line of text inside a menu, in the given font size.
    /// </summary>
    public class MenuItemMessage : MenuItemBase
    {
        public double Size { get; set; }
        public string Text { get; set; }
    }
}
