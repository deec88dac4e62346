/*
 * WPF binding converter between the library's Color and System.Drawing.Color, copying R, G and B;
 * three-argument FromArgb gives an opaque colour, and alpha is dropped on the way back.
 */
namespace com.garvilin.Common.Converter
{
    using System;
    using System.Windows.Data;
    using System.Globalization;
    using Color = com.garvilin.Common.Primitive.Color;

    [ValueConversion(typeof(Color), typeof(System.Drawing.Color))]
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var c = value as Color;
            if (c == null) return null;
            return System.Drawing.Color.FromArgb(c.R, c.G, c.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of any other type makes the cast yield null, so null comes back.
            var c = value as System.Drawing.Color?;
            if (!c.HasValue) return null;
            return new Color(c.Value.R, c.Value.G, c.Value.B);
        }
    }
}
