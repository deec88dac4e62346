/*
 * A menu group model that adds a style, a size and a first-group flag; the flag picks the header's
 * top margin.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class MenuGroup : MenuItemBase
    {

        public Style GroupStyle { get; set; }

        public double Size { get; set; }
        public bool First { get; set; }

        public Thickness HeaderMargin
        {
            get
            {
                // The first group gets no gap above its header, and later groups get 30. Every
                // group gets 10 below.
                if (First)
                {
                    return new Thickness(0, 0, 0, 10);
                }
                else
                {
                    return new Thickness(0, 30, 0, 10);
                }
            }
        }
    }
}
