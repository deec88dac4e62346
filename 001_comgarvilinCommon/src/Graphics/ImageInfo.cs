using System.Windows.Media;

namespace com.garvilin.Common.Graphics
{
    /// <summary>
    /// An image that a Surface draws, with the size it is drawn at by default.
    /// </summary>
    public class ImageInfo
    {
        public ImageBrush Image { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }
}
