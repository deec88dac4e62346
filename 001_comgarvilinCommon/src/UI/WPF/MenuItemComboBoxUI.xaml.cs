/*
 * Forwards the combo box's selection and text change events to the matching callbacks on a
 * MenuItemComboBox data context. The event is silently dropped when the data context is another
 * type or the callback is null.
 */
using System.Windows.Controls;

namespace com.garvilin.Common.UI.WPF
{
    public partial class MenuItemComboBoxUI : UserControl
    {
        #region Constructor

        public MenuItemComboBoxUI()
        {
            InitializeComponent();
        }
        
        #endregion

        #region Public event handling

        private void OnComboChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as MenuItemComboBox)?.ComboChanged?.Invoke(sender, e);
        }
        
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as MenuItemComboBox)?.TextChanged?.Invoke(sender, e);
        }

        #endregion
    }
}
