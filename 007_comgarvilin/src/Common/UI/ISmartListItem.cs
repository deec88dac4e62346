namespace com.garvilin.Common.UI
{
    /// <summary>
    /// A row of a SmartListView. Rank is the row's number, which the list sets.
    /// </summary>
    public interface ISmartListItem
    {
        int Rank { get; set; }
    }
}
