/*
 * Maps a bound value to true only when it is a non-empty string, as a Xamarin.Forms converter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.garvilin.Common.Converter
{
    /// <summary>
    /// string -> bool
    /// </summary>
    public class StringBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The 'as' cast turns non-string values into null, so numbers or other objects give
            // false like null or empty text; whitespace-only text gives true.
            if(string.IsNullOrEmpty(value as string))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
