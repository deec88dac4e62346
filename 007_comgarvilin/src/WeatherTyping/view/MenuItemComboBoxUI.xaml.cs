/*
 * Control that shows a MenuItemComboBox row and passes the combo's selection changes on to the
 * row's ComboChanged handler.
 */
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// MenuItemComboBoxUI.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuItemComboBoxUI : UserControl
    {
        public MenuItemComboBoxUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards sender and arguments unchanged. Nothing happens when the DataContext is not a
        /// MenuItemComboBox or no handler is set.
        /// </summary>
        private void OnComboChanged(object sender, SelectionChangedEventArgs e)
        {
            MenuItemComboBox item = DataContext as MenuItemComboBox;
            if (item != null && item.ComboChanged != null)
                item.ComboChanged(sender, e);
        }
    }
}
