namespace com.garvilin.Common.Primitive
{
    /// <summary>
    /// The font of a text figure, by family name.
    /// </summary>
    public class Font
    {
    }
}
