/*
 * A mutable width and height in doubles, with no check on their sign.
 */
namespace com.garvilin.Common.Primitive
{
    public class Size
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
