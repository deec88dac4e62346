using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The text of a resource key in the current language, for XAML: {view:Text TitleSingleName}.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class TextExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return ResourceManager.Instance.GetString(Key);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
