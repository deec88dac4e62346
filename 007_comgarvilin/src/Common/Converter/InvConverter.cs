/*
 * Inverts a bound bool for Xamarin.Forms bindings, for example showing an element while a flag is
 * false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.garvilin.Common.Converter
{
    /// <summary>
    /// InvConverter
    /// </summary>
    public class InvConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool bvalue)
            {
                return !bvalue;
            }
            else
            {
                // Non-bool input, including null, gives false instead of an inverted value.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion throws, so the converter suits only one-way bindings.
            throw new NotImplementedException();
        }
    }
}
