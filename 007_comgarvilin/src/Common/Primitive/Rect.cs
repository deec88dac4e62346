/*
 * A rectangle stored as four mutable edges, with its size and centre computed from them.
 */
namespace com.garvilin.Common.Primitive
{
    /// <summary>
    /// A rectangle given by its edges: left, top, right, bottom.
    /// </summary>
    public class Rect
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        /// <summary>
        /// Width and Height are computed on each read, so they follow edge changes. They go
        /// negative when Right &lt; Left or Bottom &lt; Top.
        /// </summary>
        public double Width => Right - Left;
        public double Height => Bottom - Top;

        public Rect(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Point Center()
        {
            // For example, the edges (0, 0, 10, 4) give the centre (5, 2).
            return new Point((Left + Right) / 2, (Top + Bottom) / 2);
        }
    }
}
