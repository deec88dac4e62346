namespace com.garvilin.Common.Tool
{
    /// <summary>
    /// Content held in memory instead of at a path.
    /// </summary>
    public class Binary
    {
    }
}
