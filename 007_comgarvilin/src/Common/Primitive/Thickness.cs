/*
 * Four mutable edge amounts, such as a margin. Unlike Rect, no width, height or centre is derived
 * from them.
 */
namespace com.garvilin.Common.Primitive
{
    public class Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
