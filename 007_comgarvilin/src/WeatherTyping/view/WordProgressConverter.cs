/*
 * Scales a progress fraction to a width in pixels, taken from the VisualElement passed as the
 * binding parameter.
 */
namespace com.garvilin.WeatherTyping.view
{
    using com.garvilin.Common.Primitive;

    using Xamarin.Forms;

    using System;
    using System.Globalization;

    public class WordProgressConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Example: width 200 and progress 0.25 give 50; a non-double value, a missing element
            // or a width of zero or less gives 0.
            if (parameter is VisualElement prog && value is double progress && prog.Width > 0)
            {
                return prog.Width * progress;
            }
            return 0;
        }

        #region IValueConverter Members
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotImplementedException();
        }
        #endregion IValueConverter Members
    }
}
