/*
 * Wraps a ListView whose columns are built at run time: Init turns each ColumnInfo into a GridView
 * column with a text-block or text-box cell. An editable box keeps its text from entering focus in
 * Tag and compares it on leaving, so EditCallback gets only real changes, with old and new text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace com.garvilin.Common.UI.WPF
{
    /// <summary>
    /// The WPF list of the tools: a ListView whose GridView columns Init builds from column
    /// infos. Editable columns are text boxes that report each change through EditCallback.
    /// </summary>
    public class SmartListView : UserControl
    {
        public delegate void InitDelegate(SmartListView view);
        public delegate void EditDelegate(ISmartListItem item, string name, string oldItem, string newItem);

        public enum ColumnType
        {
            Text,
            Editable,
        }

        public class ColumnInfo
        {
            /// <summary>
            /// The defaults give a read-only text column 100 units wide; MaxLength is applied only
            /// to editable columns.
            /// </summary>
            public ColumnType type { get; set; } = ColumnType.Text;
            public string PropertyName { get; set; } = "";
            public string HeaderName { get; set; } = "";
            public Style ContentStyle { get; set; }
            public int MaxLength { get; set; } = 100;
            public double Width { get; set; } = 100;
        }

        public ListView View { get; } = new ListView();

        /// <summary>
        /// Called once the columns are built, so that the owner can adjust them.
        /// </summary>
        public InitDelegate InitCallback { get; set; }

        public EditDelegate EditCallback { get; set; }

        public IEnumerable ItemsSource
        {
            get { return View.ItemsSource; }
            set { View.ItemsSource = value; }
        }

        public IList SelectedItems => View.SelectedItems;

        public SmartListView()
        {
            Content = View;
            // Runs on each Loaded event, so columns built by an earlier Init reach the owner once
            // the control is in the tree.
            Loaded += (sender, e) => InitCallback?.Invoke(this);
        }

        public void Init(ObservableCollection<ColumnInfo> columns)
        {
            var grid = new GridView();
            foreach (var info in columns)
            {
                var column = new GridViewColumn { Header = info.HeaderName, Width = info.Width };
                var cell = new FrameworkElementFactory(info.type == ColumnType.Editable ? typeof(TextBox) : typeof(TextBlock));
                // Editable cells bind two-way and write back to the item when the box loses focus;
                // text cells bind one-way.
                cell.SetBinding(info.type == ColumnType.Editable ? TextBox.TextProperty : TextBlock.TextProperty,
                    new Binding(info.PropertyName) { Mode = info.type == ColumnType.Editable ? BindingMode.TwoWay : BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                if (info.ContentStyle != null)
                {
                    cell.SetValue(StyleProperty, info.ContentStyle);
                }
                if (info.type == ColumnType.Editable)
                {
                    cell.SetValue(TextBox.MaxLengthProperty, info.MaxLength);
                    // The property name is copied so that each handler reports its own column.
                    string name = info.PropertyName;
                    cell.AddHandler(TextBox.GotFocusEvent, new RoutedEventHandler((sender, e) => ((TextBox)sender).Tag = ((TextBox)sender).Text));
                    cell.AddHandler(TextBox.LostFocusEvent, new RoutedEventHandler((sender, e) =>
                    {
                        var box = (TextBox)sender;
                        // Leaving the box with the same text as on entry, for example after typing
                        // and then undoing, raises no edit.
                        if ((string)box.Tag != box.Text)
                        {
                            // DataContext is the row item; an item that is not an ISmartListItem
                            // is reported as null.
                            EditCallback?.Invoke(box.DataContext as ISmartListItem, name, (string)box.Tag, box.Text);
                        }
                    }));
                }
                column.CellTemplate = new DataTemplate { VisualTree = cell };
                grid.Columns.Add(column);
            }
            View.View = grid;
            // Before the control is loaded, the Loaded handler makes this call instead.
            if (IsLoaded)
            {
                InitCallback?.Invoke(this);
            }
        }

        /// <summary>
        /// Selects the items and scrolls the first into view.
        /// </summary>
        public void SelectWithScroll(IEnumerable<ISmartListItem> items)
        {
            // The selection becomes exactly the given items; with none, it is only cleared and
            // nothing scrolls. For items a then b, both are selected and a is scrolled into view.
            View.SelectedItems.Clear();
            ISmartListItem first = null;
            foreach (var item in items)
            {
                View.SelectedItems.Add(item);
                first = first ?? item;
            }
            if (first != null)
            {
                View.ScrollIntoView(first);
            }
        }
    }
}
