/*
 * A mutable 2-D point. Rect.Center returns one, and IMouseListener.OnMouseMove receives one.
 */
namespace com.garvilin.Common.Primitive
{
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
