/*
 * Turns a bound DateTime into display text for a Xamarin.Forms binding, formatted with the current
 * UI culture and not the culture argument; any other value, including null, shows as empty text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.garvilin.Common.Converter
{
    /// <summary>
    /// DateTime文字列変換
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dvalue)
            {
                return dvalue.ToString(CultureInfo.CurrentUICulture);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting text back to a DateTime throws, so use only one-way bindings.
            throw new NotImplementedException();
        }
    }
}
