/*
 * Binding converter that turns a ListViewItem or ListBoxItem container into its 1-based position
 * in its list, for numbering rows; any other value gives 0.
 */
namespace com.garvilin.Common.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;

    // リストの順番を返す
    public class ListNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int cnt = 0;
            // ListViewItem derives from ListBoxItem, so it must be tested first for the ListView
            // branch to be taken.
            if (value is ListViewItem)
            {
                var lvi = value as ListViewItem;
                if (lvi != null)
                {
                    // IndexFromContainer gives -1 for a container the generator does not hold,
                    // which turns into 0 here.
                    cnt = ((ItemsControl.ItemsControlFromItemContainer(lvi) as ListView).ItemContainerGenerator.IndexFromContainer(lvi)) + 1;
                }
            }
            else if (value is ListBoxItem)
            {
                var lvi = value as ListBoxItem;
                if (lvi != null)
                {
                    cnt = ((ItemsControl.ItemsControlFromItemContainer(lvi) as ListBox).ItemContainerGenerator.IndexFromContainer(lvi)) + 1;
                }
            }

            return cnt;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
