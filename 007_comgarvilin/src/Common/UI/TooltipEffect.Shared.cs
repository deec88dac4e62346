/*
 * Defines an attached string property named "Value". Each time it changes on a View, a
 * RoutingEffect with the id "com.garvilin.TooltipEffect" is added to that view's Effects for
 * platform code to resolve. Bindables that are not Views are ignored.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI {
    public class TooltipEffect {
        public static readonly BindableProperty ValueProperty =
        BindableProperty.CreateAttached("Value", typeof(string), typeof(TooltipEffect), "",
            propertyChanged: OnValueChanged);

        public static string GetValue(BindableObject view) {
            return (string)view.GetValue(ValueProperty);
        }

        public static void SetValue(BindableObject view, string value) {
            view.SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue) {
            View view = bindable as View;
            if (view == null) {
                return;
            }

            string text = (string)newValue;
            // Each change adds another effect instance. The new text is not passed along, so the
            // effect reads it from the attached property.
            view.Effects.Add(new UITooltipEffect());
        }
    }

    class UITooltipEffect : RoutingEffect {
        /// <summary>
        /// This id must match the platform effect's resolution group name and exported effect name.
        /// </summary>
        public UITooltipEffect() : base("com.garvilin.TooltipEffect") {

        }
    }
}
