/*
 * Maps the current UI culture to one of two language tags: any culture name starting with "ja"
 * gives "ja-JP", and every other culture gives "en-US".
 */
using com.garvilin.Common.DI;
using System;
using System.Globalization;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class Language : com.garvilin.Common.DI.ILanguage
    {
        public string GetLanguage()
        {
            if ( CultureInfo.CurrentUICulture.Name.StartsWith("ja"))
            {
                return "ja-JP";
            }
            return "en-US";
        }
        public void Changed()
        {
        }
    }
}
