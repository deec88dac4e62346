/*
 * Adjusts how Xamarin.Forms list views render on WPF and lets shared code clear a list's
 * selection. A static table maps each attached Forms list to the native WPF ListView inside the
 * renderer's grid. OnElementChanged keeps the table in step as elements attach and detach, and
 * UnSelect looks the native list up there. For each attached list it also disables virtualization
 * for NotVirtualizedListView and shows scroll bars automatically when the Forms setting is
 * Default. It also applies a template from resources, copies the background colour and sets the
 * native name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.Test;
using com.garvilin.Common.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace com.garvilin.WeatherTyping.WPF.view
{
    public class CustomListViewRenderer : ListViewRenderer
    {
        private System.Windows.Controls.ListView _listView;
        /// <summary>
        /// The pages reach UnSelect through the shared library's CustomListViewRenderer.
        /// </summary>
        static CustomListViewRenderer()
        {
            // A static constructor runs once, before the class is first used, so the handler is
            // set as soon as any list renderer exists.
            com.garvilin.WeatherTyping.view.CustomListViewRenderer.UnSelectHandler = UnSelect;
        }
        public CustomListViewRenderer()
        {
        }


        /// <summary>
        /// Keyed by the Forms element, so UnSelect on a list that was never rendered or has been
        /// detached does nothing.
        /// </summary>
        private static Dictionary<Xamarin.Forms.ListView, System.Windows.Controls.ListView> _listViews = new Dictionary<Xamarin.Forms.ListView, System.Windows.Controls.ListView>();
        public static void UnSelect(Xamarin.Forms.ListView listView)
        {
            if (_listViews.ContainsKey(listView))
            {
                // SelectedIndex -1 means no item is selected in WPF.
                _listViews[listView].SelectedIndex = -1;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // The native ListView is found among the children of the Grid that serves as the base
            // renderer's control.
            _listView = GetListView(Control);
            if (e.OldElement != null && _listViews.ContainsKey(e.OldElement))
            {
                // Removing the old element stops the table from keeping lists that this renderer
                // no longer shows.
                _listViews.Remove(e.OldElement);
            }

            if (e.NewElement != null)
            {
                // Assigning through the indexer replaces any earlier entry for the same element
                // instead of throwing on a duplicate key.
                _listViews[e.NewElement] = _listView;
                if (e.NewElement as NotVirtualizedListView != null)
                {
                    // With virtualization off, WPF creates item containers for every item, not
                    // only the visible ones.
                    _listView.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, false);
                }

                if (e.NewElement.HorizontalScrollBarVisibility == Xamarin.Forms.ScrollBarVisibility.Default)
                {
                    ScrollViewer.SetHorizontalScrollBarVisibility(_listView, System.Windows.Controls.ScrollBarVisibility.Auto);
                }
                if (e.NewElement.VerticalScrollBarVisibility == Xamarin.Forms.ScrollBarVisibility.Default)
                {
                    ScrollViewer.SetVerticalScrollBarVisibility(_listView, System.Windows.Controls.ScrollBarVisibility.Auto);
                }

                _listView.Template = System.Windows.Application.Current.Resources["CustomListViewTemplate"] as System.Windows.Controls.ControlTemplate;
                // Forms colour channels are doubles from 0 to 1; multiplying by 255 and casting
                // truncates, e.g. 0.5 gives 127.
                _listView.Background = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color
                {
                    A = (byte)(Element.BackgroundColor.A * 0xFF),
                    R = (byte)(Element.BackgroundColor.R * 0xFF),
                    G = (byte)(Element.BackgroundColor.G * 0xFF),
                    B = (byte)(Element.BackgroundColor.B * 0xFF)
                });
                _listView.SetValue(FrameworkElement.NameProperty, Element.GetValue(TestEffect.NameProperty));
            }
        }

        /// <summary>
        /// Returns the first direct child that is a ListView, or null; nested children are not
        /// searched.
        /// </summary>
        private System.Windows.Controls.ListView GetListView(System.Windows.Controls.Grid control)
        {
            foreach( object c in control.Children)
            {
                if( c is System.Windows.Controls.ListView)
                {
                    return (System.Windows.Controls.ListView)c;
                }
            }
            return null;
        }
    }
}
