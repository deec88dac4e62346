/*
 * Turns a player kind into a border thickness for XAML bindings. A LOCAL player gets a 1.0 border
 * on every side; any other kind, null, or a value that is not a PlayerKind gets no border.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using com.garvilin.Common.Primitive;
using com.garvilin.WeatherTyping.model;

namespace com.garvilin.WeatherTyping.viewmodel
{
    [ValueConversion(typeof(Color), typeof(System.Drawing.Color))]
    public class PlayerBorderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Player.PlayerKind? kind = value as Player.PlayerKind?;
            if (kind == null || !kind.HasValue)
            {
                return new System.Windows.Thickness(0.0);
            }
            if (kind == Player.PlayerKind.LOCAL)
            {
                return new System.Windows.Thickness(1.0);
            }
            return new System.Windows.Thickness(0.0);
        }

        /// <summary>
        /// Only one-way bindings work, because converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
