/*
 * Passes text changes to the TextChanged callback of a MenuItemTextBox data context. When the box
 * gains focus inside a list box row, that row's data context becomes the list's selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.UI.WPF
{
    public partial class MenuItemTextBoxUI : UserControl
    {
        #region Constructor

        public MenuItemTextBoxUI()
        {
            InitializeComponent();
        }
        
        #endregion

        #region Public event handling

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            MenuItemTextBox menuItem = DataContext as MenuItemTextBox;
            if (menuItem != null)
            {
                menuItem.TextChanged?.Invoke(sender, e);
            }
        }
        
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ListBox listbox = VisualHelper.FindVisualParent<ListBox>(sender as TextBox);
            if (listbox == null) return;
            // A box inside a ListBox but outside any ListBoxItem is not a row, so the selection is
            // left as it is.
            if (VisualHelper.FindVisualParent<ListBoxItem>(sender as TextBox) == null) return;

            listbox.SelectedItem = DataContext;
        }


        #endregion
    }
}
