/*
 * Keeps a shared ColorPicker element and a WPF ColorPicker control in step both ways: changes to
 * the element's SelectedColor are pushed to the native control, and colors picked natively are
 * reported back through OnNativeColorChanged.
 */
namespace com.garvilin.WeatherTyping.view.WPF
{
    using com.garvilin.Common.Primitive;
    using com.garvilin.Common.UI;
    using com.garvilin.Common.UI.WPF;
    using Xamarin.Forms.Platform.WPF;

    public class ColorPickerRenderer :ViewRenderer<com.garvilin.Common.UI.ColorPicker, com.garvilin.Common.UI.WPF.ColorPicker>
    {
        /// <summary>
        /// Created once in the constructor and handed to SetNativeControl for each new element.
        /// </summary>
        private com.garvilin.Common.UI.WPF.ColorPicker _colorPicker;

        public ColorPickerRenderer() : base()
        {
            _colorPicker = new com.garvilin.Common.UI.WPF.ColorPicker();

        }

        protected override void OnElementChanged(ElementChangedEventArgs<com.garvilin.Common.UI.ColorPicker> e)
        {
            base.OnElementChanged(e);

            if (null != e.NewElement)
            {
                // Seeds the native control before subscribing, so it shows the element's current
                // color at once.
                _colorPicker.SelectedColor = e.NewElement.SelectedColor;

                e.NewElement.PropertyChanged += (sender, arg) =>
                {
                    if (arg.PropertyName == "SelectedColor")
                    {
                        _colorPicker.SelectedColor = e.NewElement.SelectedColor;
                    }
                };

                // Native picks flow back to the element; the null-conditional skips the call if
                // NewElement is null.
                _colorPicker.OnColorChanged += (com.garvilin.Common.Primitive.Color color) => 
                {
                    e.NewElement?.OnNativeColorChanged(color);
                };

                SetNativeControl(_colorPicker);

            }

        }
    }
}
