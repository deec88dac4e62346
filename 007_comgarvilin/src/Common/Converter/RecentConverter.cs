/*
 * Reports as a bool whether a bound DateTime lies within a number of days passed as the converter
 * parameter, for use in Xamarin.Forms bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.garvilin.Common.Converter
{
    /// <summary>
    /// Recent Formatter
    /// </summary>
    public class RecentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dvalue && parameter is int days)
            {
                // Days are truncated against local now: a value 2.9 days old counts as 2, so
                // parameter 2 gives true; future dates give zero or less and also pass.
                return (DateTime.Now - dvalue).Days <= days;
            }
            else
            {
                // The parameter must be a boxed int; a string parameter fails the check.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
