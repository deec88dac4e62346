/*
 * Chooses TemplateOdd or TemplateEven from the item's zero-based position in Collection. The
 * position is found by a linear scan that compares by reference, because the values are typed as
 * object.
 */
using System.Collections.Generic;
using System.Collections;
using Xamarin.Forms;

namespace com.garvilin.Common.UI {
    public class TemplateSelectorOddEven : DataTemplateSelector {
        public IEnumerable Collection { get; set; } = null;
        public DataTemplate TemplateEven { get; set; }
        public DataTemplate TemplateOdd { get; set; }
        public TemplateSelectorOddEven() {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            var i=0;
            // Collection must be set, because a null value makes the foreach throw. An item that
            // is not found gets the collection's count as its index, so the collection's length
            // parity decides.
            foreach (var x in Collection) {
                if(x == item) {
                    break;
                }
                i++;
            }
            if(i % 2 != 0) {
                return TemplateOdd;
            }
            else {
                return TemplateEven;
            }
        }
    }
}
