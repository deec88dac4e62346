/*
 * Wraps a fixed-size hit-all Canvas and draws on it by appending WPF shapes, each placed by a
 * top-left Margin: images as rectangles filled with a cloned ImageInfo brush, plus black lines,
 * arcs and filled polygons. Surfaces nest through AddSurface, which puts another surface's canvas
 * at an offset inside this one. Each draw call adds one child element, and none of these methods
 * removes any.
 */
namespace com.garvilin.Common.Graphics
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class Surface
    {
        // 向き
        public enum Direction
        {
            dirInvalid,	// 無効
	        dirUp,	// 上
	        dirDown	// 下
        };

        // コンテントの取得
        public Canvas Containts { get; set; }

        public Surface(double width, double height)
        {
            Containts = new CanvasWithHitAll();
            Containts.Width = width;
            Containts.Height = height;
        }

        public void AddSurface(double x, double y, Surface surface)
        {
            // Position comes from the margin, not Canvas.Left/Top, so x and y are offsets from
            // this canvas's top-left corner.
            surface.Containts.Margin = new Thickness(x, y, 0, 0);
            this.Containts.Children.Add(surface.Containts);
        }

        // 画像を描く
        public void DrawImage(double x, double y, ImageInfo imageinfo, double width = 0, double height = 0, AlignmentX alignmentx = AlignmentX.Left, AlignmentY alignmenty = AlignmentY.Top)
        {
            // Cloned so that setting the alignment here leaves the ImageInfo brush, which other
            // draws share, unchanged.
            var copyImage = imageinfo.Image.Clone();
            copyImage.AlignmentX = alignmentx;
            copyImage.AlignmentY = alignmenty;
            // 0, the default, means the image's own size; the ImageInfo offsets then shift the
            // position, e.g. x 10 with OffsetX -5 puts the left edge at 5.
            if(width == 0)
            {
                width = imageinfo.Width;
            }
            if(height == 0)
            {
                height = imageinfo.Height;
            }

            Rectangle rect = new Rectangle();
            rect.Fill = copyImage;
            rect.Width = width;
            rect.Height = height;
            rect.Margin = new Thickness(x + imageinfo.OffsetX, y + imageinfo.OffsetY, 0, 0);
            this.Containts.Children.Add(rect);
        }

        // 線を描く
        public void DrawLine(double x1, double y1, double x2, double y2, double thickness, bool dash=false)
        {
            Line _Line = new Line();
            _Line.X1 = x1;
            _Line.Y1 = y1;
            _Line.X2 = x2;
            _Line.Y2 = y2;
            _Line.Stroke = Brushes.Black;
            _Line.StrokeThickness = thickness;
            if (dash)
            {
                DoubleCollection dasharray = new DoubleCollection();
                // WPF measures dash lengths in multiples of the stroke thickness, so each dash and
                // each gap is two thicknesses long.
                dasharray.Add(2);
                dasharray.Add(2);
                _Line.StrokeDashArray = dasharray;
                _Line.StrokeDashCap = PenLineCap.Round;
            }
            Containts.Children.Add(_Line);
        }

        // 円弧を描く
        public void DrawArc(double x1, double y1, double x2, double y2, Direction dir)
        {
            Path path = new Path();
            path.Stroke = Brushes.Black;

            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            ArcSegment arcSegment = new ArcSegment();

            pathFigure.StartPoint = new Point(x1, y1);
            arcSegment.Point = new Point(x2, y2);
            // Radius x is the horizontal span; radius y is 40 for spans above 10 and 20 otherwise.
            // With x2 less than or equal to x1 the x radius is clamped to zero and a straight line
            // is drawn instead of an arc.
            arcSegment.Size = new Size(System.Math.Max(0, x2 - x1), x2 - x1 > 10 ? 40 : 20);
            arcSegment.IsLargeArc = false;
            // With WPF's y axis pointing down, a clockwise sweep from left to right bows the arc
            // upward; dirInvalid sweeps counterclockwise like dirDown.
            arcSegment.SweepDirection = dir == Direction.dirUp ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            arcSegment.RotationAngle = 0;

            pathFigure.Segments.Add(arcSegment);
            pathGeometry.Figures.Add(pathFigure);
            path.Data = pathGeometry;
            this.Containts.Children.Add(path);
        }

        // 多角形を描く
        public void DrawPolygon(PointCollection points)
        {
            Polygon polygon = new Polygon();
            polygon.Points = points;
            polygon.Stroke = Brushes.Black;
            polygon.StrokeThickness = 1;
            polygon.Fill = Brushes.Black;
            Containts.Children.Add(polygon);
        }
    }
}
