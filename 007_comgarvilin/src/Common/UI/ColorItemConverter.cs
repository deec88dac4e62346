/*
 * Converts between a Primitive.Color and the matching ColorSelector.ColorItem for bindings:
 * Convert finds the palette item whose R, G and B equal the color, and ConvertBack returns an
 * item's RGB.
 */
using System;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class ColorItemConverter : IValueConverter
	{
		public object  Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var color = value as Primitive.Color;
			if (color == null)
			{
				return null;
			}

			var ret = ColorSelector.Colors.Where(x => x.RGB.R == color.R && x.RGB.G == color.G && x.RGB.B == color.B);
			// Exactly one match is required; no match or several matches fall back to the first
			// palette entry instead of null.
			if (ret.Count() == 1)
			{
				return ret.First();
			}
			else
			{
				return ColorSelector.Colors.First();

			}
		}
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
		{
			var color = value as ColorSelector.ColorItem;
			if (color == null)
			{
				return null;
			}
			return color.RGB;
		}
	}
}
