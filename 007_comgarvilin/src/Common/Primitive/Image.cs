namespace com.garvilin.Common.Primitive
{
    /// <summary>
    /// The encoded bytes of a raster image.
    /// </summary>
    public class Image
    {
    }
}
