/*
 * WPF binding converter from the library's Color to an opaque SolidColorBrush, and back by reading
 * the brush's R, G and B; alpha is forced to 255 going forward and dropped on the way back.
 */
namespace com.garvilin.Common.Converter
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Globalization;
    using Color = com.garvilin.Common.Primitive.Color;

    [ValueConversion(typeof(Color), typeof(System.Drawing.Color))]
    public class ColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var c = value as Color;
            if (c == null) return null;
            return new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = c.R, G = c.G, B = c.B });
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = value as SolidColorBrush;
            return new Color(v.Color.R, v.Color.G, v.Color.B);
        }
    }
}
