/*
 * Lets the user edit a list of strings in ItemList. On load it sets up one editable column bound
 * to each item's Content, limited by MaxLength. The add and delete handlers change the Contents
 * collection of the MenuItemMultiEdit data context, and the list follows that collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.UI.WPF
{
    public partial class MenuItemMultiEditUI : UserControl
    {
        #region Properties

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        /// <summary>
        /// Defaults to 0. The value is copied into the column only when the control loads, so later
        /// changes do not reach that column.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(MenuItemMultiEditUI), new PropertyMetadata(0));

        #endregion
        
        #region Constructor

        public MenuItemMultiEditUI()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handling

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<SmartListView.ColumnInfo> columnInfos = new ObservableCollection<SmartListView.ColumnInfo>
            {
                new SmartListView.ColumnInfo()
                {
                    type = SmartListView.ColumnType.Editable,
                    PropertyName = "Content",
                    MaxLength = MaxLength,
                    ContentStyle = FindResource("EditableListTextBox") as Style
                }
            };

            ItemList.Init(columnInfos);
        }

        protected void OnAddItem(object sender, RoutedEventArgs e)
        {
            // The data context must be a MenuItemMultiEdit; otherwise vm is null and the Add call
            // throws.
            MenuItemMultiEdit vm = DataContext as MenuItemMultiEdit;

            StringItem item = new StringItem() { Content = "" };
            // The item is added before it is selected, so it is already in the list when it is
            // scrolled into view.
            vm.Contents.Add(item);
            ItemList.SelectWithScroll(new List<ISmartListItem>() { item });
        }

        protected void OnDeleteItem(object sender, RoutedEventArgs e)
        {
            MenuItemMultiEdit vm = DataContext as MenuItemMultiEdit;

            // The selection is copied first because removing items can change the selection while
            // it is being walked.
            List<StringItem> currentSelection = new List<StringItem>();
            foreach (StringItem item in ItemList.SelectedItems)
            {
                if(item != null) currentSelection.Add(item);
            }

            foreach (StringItem item in currentSelection)
            {
                vm.Contents.Remove(item);
            }
        }

        #endregion
    }
}
