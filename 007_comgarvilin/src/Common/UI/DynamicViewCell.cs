/*
 * A ViewCell with a bindable IsSelected flag that defaults to false. Each time the flag changes,
 * the cell calls ForceUpdateSize, so its row height is measured again and can differ between the
 * selected and unselected layouts.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI {
    public class DynamicViewCell : ViewCell {
        public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(DynamicViewCell), false, propertyChanged: OnSelected);


        public static void OnSelected(BindableObject bindable, object oldValue, object newValue) {
            (bindable as DynamicViewCell).ForceUpdateSize();
        }

        public bool IsSelected {
            get { return (bool)GetValue(IsSelectedProperty); }
            set {
                SetValue(IsSelectedProperty, value);
            }
        }
    }
}
