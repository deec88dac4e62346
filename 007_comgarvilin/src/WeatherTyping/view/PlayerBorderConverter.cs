/*
 * Converts a Player.PlayerKind to a border color: gold for WPM players, transparent for every
 * other kind. A value that is not a PlayerKind yields the boolean false instead of a Color.
 */
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.Common.Converter;
using System;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// Player->Color変換
    /// </summary>
    public class PlayerBorderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Player.PlayerKind? @enum = value as Player.PlayerKind?;
            if (!@enum.HasValue || @enum == null)
            {
                return false;
            }
            return (@enum.Value == Player.PlayerKind.WPM) ?
                Color.FromRgba(255, 215, 33, 255) :
                Color.FromRgba(0, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new InvalidOperationException();
        }
    }
}
