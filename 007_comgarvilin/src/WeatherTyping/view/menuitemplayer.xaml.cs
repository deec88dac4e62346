/*
 * Code-behind for the player row: it forwards text edits to the bound MenuItemPlayer's TextChanged
 * handler, selects the containing ListBox row when its text box gains focus, and opens a color
 * picker whose choice is written back to PickedColor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// menuitemplayer.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuItemPlayerUI : UserControl
    {
        public MenuItemPlayerUI()
        {
            InitializeComponent();
        }

        void OnTextChanged( object sender, TextChangedEventArgs e )
        {
            // Nothing happens unless the DataContext is a MenuItemPlayer with a handler set.
            var c = this.DataContext as MenuItemPlayer;
            if( c != null )
            {
                if( c.TextChanged != null )
                {
                    c.TextChanged( sender, e );
                }
            }
        }

        void OnGotFocus( object sender, RoutedEventArgs e )
        {
            var list = VisualHelper.FindVisualParent<ListBox>( sender as TextBox );
            if( list == null )
            {
                return;
            }
            var item = VisualHelper.FindVisualParent<ListBoxItem>( sender as TextBox );
            if( item == null )
            {
                return;
            }
            // Runs only when the text box sits inside both a ListBox and a ListBoxItem; selecting
            // the DataContext makes the list selection follow focus.
            list.SelectedItem = this.DataContext;
        }

        void OnPickColor( object sender, MouseButtonEventArgs e )
        {
            var c = this.DataContext as MenuItemPlayer;
            if( c != null )
            {
                // The picker starts at the current color, and PickedColor changes only when Show
                // returns true, so cancelling keeps the old color.
                using( var popup = new ColorPicker() { Selected = c.PickedColor } )
                {
                    if( popup.Show( Application.Current.MainWindow ) )
                    {
                        c.PickedColor = popup.Selected;
                    }
                }
            }
        }
    }
}
