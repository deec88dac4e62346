/*
 * Holds one ranking menu entry: an ID, a display name and the detail view to show when the entry
 * is picked. Changing IsSelected notifies bindings so the menu can redraw which entry is active.
 */
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public partial class PageRanking
    {
        public class RankingItem : ContentPage
        {
            private bool _isSelected;

            public string ID { get; set; }

            public string Name { get; set; }

            public PageRankingDetail Page { get; set; }

            public string TestSelect { get; set; }
            public string TestNoSelect { get; set; }


            public bool IsSelected
            {
                get {
                    return _isSelected;
                }
                set {
                    _isSelected = value;
                    // Raises the notification on every set, even when the value is unchanged.
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
    }

}
