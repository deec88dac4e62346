namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Where a Popup opens in its parent.
    /// </summary>
    public enum PlacementMode
    {
        Center,
        CenterBottom,
        LeftBottom,
    }
}
