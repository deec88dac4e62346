namespace com.garvilin.Common.UI
{
    /// <summary>
    /// What a GridSplitter resizes. Auto resizes nothing.
    /// </summary>
    public enum GridResizeDirection
    {
        Auto,
        Columns,
        Rows,
    }
}
