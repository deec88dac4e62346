/*
 * Control that shows a MenuItemTextBox row. It forwards text edits to the row's handler and
 * selects the row when its text box gains focus.
 */
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// MenuItemTextBoxUI.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuItemTextBoxUI : UserControl
    {
        public MenuItemTextBoxUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing happens unless the DataContext is a MenuItemTextBox with a handler set.
        /// </summary>
        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            MenuItemTextBox item = DataContext as MenuItemTextBox;
            if (item != null && item.TextChanged != null)
                item.TextChanged(sender, e);
        }

        /// <summary>
        /// The list's selection moves to this row's data only when the text box sits inside both a
        /// ListBox and a ListBoxItem, so focusing the text selects its menu entry.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ListBox parent = VisualHelper.FindVisualParent<ListBox>(sender as TextBox);
            if (parent == null)
                return;
            ListBoxItem item = VisualHelper.FindVisualParent<ListBoxItem>(sender as TextBox);
            if (item == null)
                return;
            parent.SelectedItem = DataContext;
        }
    }
}
