using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// A ListView whose platform list keeps every row built; the renderer turns virtualizing off
    /// for it.
    /// </summary>
    public class NotVirtualizedListView : ListView
    {
    }
}
