/*
 * Grid-based list control that keeps its rows in an ObservableCollection of ISmartListItem and
 * exposes sorting, styling and selection settings as bindable properties. InitSource copies
 * DefaultSort and DefaultSortDirection into the current sort state, runs InitCallback and then
 * numbers the items in their current order. Sorting reads a property path from each item by
 * reflection, orders a copy of the collection and refills the same collection. The sort handlers
 * reuse the column that InitSource set or that was sorted last. Selection changes of the inner
 * ListView are passed on to the SelectionChanged delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common;
using com.garvilin.Common.Converter;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmartListView : Grid
    {
        #region Delegate
        /// <summary>
        /// Callback signature used by InitCallback; InitSource passes this control, so the caller
        /// can fill or adjust Items before ranks are assigned.
        /// </summary>
        public delegate void InitDelegate(SmartListView view);
        public delegate void UpdateDelegate(SmartListView view);
        /// <summary>
        /// Signature of EditCallback: the edited item, a name, and the old and new values as
        /// strings.
        /// </summary>
        public delegate void EditDelegate(ISmartListItem item, string name, string oldItem, string newItem);
        #endregion
        public enum ColumnType
        {
            Rank,   // index
            Text,   // Text
            Date,   // Date
            Editable,
            Link
        }
        /// <summary>
        /// Describes one column: which item properties it reads (PropertyName, PropertyColor,
        /// PropertyLink), how its header and cells are styled, and its size limits.
        /// </summary>
        public class ColumnInfo
        {
            public ColumnType type { get; set; }
            public string PropertyName { get; set; }
            public string PropertyColor { get; set; }
            public string HeaderName { get; set; }
            public Style HeaderStyle { get; set; }
            public Style ContentStyle { get; set; }
            public EventHandler LinkHandler { get; set; }
            public string PropertyLink { get; set; }
            public int MaxLength { get; set; }
            public int Width { get; set; }
            public int Priority { get; set; }

            /// <summary>
            /// Defaults are a Text column, empty property names, no styles or link handler, a
            /// MaxLength and Width of 100, and a Priority of 0, so callers set only what differs.
            /// </summary>
            public ColumnInfo()
            {
                type = ColumnType.Text;
                PropertyName = "";
                PropertyColor = "";
                HeaderName = "";
                HeaderStyle = null;
                ContentStyle = null;
                LinkHandler = null;
                PropertyLink = "";
                MaxLength = 100;
                Width = 100;
                Priority = 0;
            }
        }
        
        private const double MinColumnWidth = 5.0;
        
        #region member
        /// <summary>
        /// Inner ListView that View, SelectedItem and ChangeSelect all go through.
        /// </summary>
        private ListView _item;
        public ListView View
        {
            get
            {
                return this._item;
            }
        }
        #endregion

        #region Event
        public InitDelegate InitCallback { get; set; }
        public UpdateDelegate UpdateCallback { get; set; }
        public EditDelegate EditCallback { get; set; }
        #endregion

        #region BindableProperty Definition

        /// <summary>
        /// The bindable properties below default to TwoWay binding, so a change made by the control
        /// is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            "Name",
            typeof(string),
            typeof(SmartListView),
            "",
            BindingMode.TwoWay
        );
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }


        /// <summary>
        /// Rows shown by the control; Sort and InitSource change this collection in place, so it
        /// must be assigned before either runs.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            "Items",
            typeof(ObservableCollection<ISmartListItem>),
            typeof(SmartListView),
            null,
            BindingMode.TwoWay
        );
        public ObservableCollection<ISmartListItem> Items
        {
            get { return (ObservableCollection<ISmartListItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }


        /// <summary>
        /// Orders two objects by the DateTime value of the property named in _name, found by
        /// reflection; when either value is not a DateTime, the pair counts as equal.
        /// </summary>
        private class DateComparer : IComparer
        {
            string _name;

            public DateComparer(string name)
            {
                _name = name;
            }

            public int Compare(object x, object y)
            {
                var nameX = x.GetType().GetProperties().First(name => name.Name.Equals(_name));
                if (nameX == null)
                    return 0;
                DateTime? dateX = nameX.GetValue(x) as DateTime?;
                if (!dateX.HasValue)
                    return 0;

                var nameY = y.GetType().GetProperties().First(name => name.Name.Equals(_name));
                if (nameY == null)
                    return 0;
                DateTime? dateY = nameY.GetValue(y) as DateTime?;
                if (!dateY.HasValue)
                    return 0;

                return DateTime.Compare(dateX.Value, dateY.Value);
            }
        }

        /// <summary>
        /// Dot-separated property path (see GetProperty) that InitSource takes as the starting sort
        /// column.
        /// </summary>
        public static readonly BindableProperty DefaultSortProperty = BindableProperty.Create(
            "DefaultSort",
            typeof(string),
            typeof(SmartListView),
            "",
            BindingMode.TwoWay);
        public string DefaultSort
        {
            get
            {
                return (string)GetValue(DefaultSortProperty);
            }
            set
            {
                SetValue(DefaultSortProperty, value);
            }

        }

        /// <summary>
        /// Starting sort direction copied by InitSource; it is descending unless set.
        /// </summary>
        public static readonly BindableProperty DefaultSortDirectionProperty = BindableProperty.Create(
            "DefaultSortDirection",
            typeof(ListSortDirection),
            typeof(SmartListView),
            ListSortDirection.Descending,
            BindingMode.TwoWay);
        public ListSortDirection DefaultSortDirection
        {
            get
            {
                return (ListSortDirection)GetValue(DefaultSortDirectionProperty);
            }
            set
            {
                SetValue(DefaultSortDirectionProperty, value);
            }
        }
        /// <summary>
        /// Created in the constructor, so it is not null after construction unless a caller
        /// replaces it.
        /// </summary>
        public ObservableCollection<string> Candidate { get; set; }

        public static readonly BindableProperty HeaderStyleProperty = BindableProperty.Create(
            "HeaderStyle",
            typeof(Style),
            typeof(SmartListView),
            null,
            BindingMode.TwoWay);
        public Style HeaderStyle
        {
            get { return (Style)GetValue(HeaderStyleProperty); }
            set {  SetValue(HeaderStyleProperty, value);}
        }

        public static readonly BindableProperty ListStyleProperty = BindableProperty.Create(
            "ListStyle",
            typeof(Style),
            typeof(SmartListView),
            null,
            BindingMode.TwoWay);
        public Style ListStyle
        {
            get { return (Style)GetValue(ListStyleProperty); }
            set { SetValue(ListStyleProperty, value); }
        }

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(
            "SelectionMode",
            typeof(SelectionMode),
            typeof(SmartListView),
            SelectionMode.Single,
            BindingMode.TwoWay);
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// The inner ListView's selection cast to ISmartListItem; null when nothing is selected or
        /// the selection is of another type.
        /// </summary>
        public ISmartListItem SelectedItem
        {
            get
            {
                return _item.SelectedItem as ISmartListItem;
            }
        }

        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(
            "ShowHeader",
            typeof(bool),
            typeof(SmartListView),
            true,
            BindingMode.TwoWay);
        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }
	    /// <summary>
	    /// Selects the given item in the inner ListView; passing null clears the selection.
	    /// </summary>
	    public void ChangeSelect(ISmartListItem select)
	    {
	        _item.SelectedItem = select;
	    }
	    #endregion

        #region Event
        public delegate void SelectionChangedHandler(object sender, SelectedItemChangedEventArgs e);
        /// <summary>
        /// Stored as a bindable property so that a handler can be supplied by binding;
        /// OnSelectionChanged calls it when it is set.
        /// </summary>
        public static readonly BindableProperty SelectionChangedProperty = BindableProperty.Create(
            "SelectionChanged",
            typeof(SelectionChangedHandler),
            typeof(SmartListView),
            null,
            BindingMode.TwoWay
        );
        public SelectionChangedHandler SelectionChanged
        {
            get { return (SelectionChangedHandler)GetValue(SelectionChangedProperty); }
            set { SetValue(SelectionChangedProperty, value); }
        }
        #endregion

        #region Control Event

        public SmartListView()
		{
            // Created before InitializeComponent, so the collection already exists while the XAML
            // part is built.
            this.Candidate = new ObservableCollection<string>();
			InitializeComponent ();
		}

        #region keyboard
        protected void OnTextKey(object sender, EventArgs e)
        {
        }
        protected void OnTextGotFocus(object sender, EventArgs e)
        {
        }
        private void OnPreviewTextInput(object sender, EventArgs e)
        {
            
        }

        private void OnPreviewTextInputStart(object sender, EventArgs e)
        {
             
        }
        private void OnPreviewTextInputUpdate(object sender, EventArgs e)
        {
            
        }
      
        protected void OnTextLostFocus(object sender, EventArgs e)
        {
        }
        #endregion

        #region Edit

        public void EditCurrent()
        {

        }
        #endregion

        #endregion


        #region Data Click Event

        /// <summary>
        /// Must run after Items is set. It resets the sort state to the defaults, lets InitCallback
        /// prepare the data, then writes Rank 1..n in the collection's current order, so three
        /// items get 1, 2 and 3. It does not sort, so ranks follow the existing order and not
        /// DefaultSort.
        /// </summary>
        public void InitSource()
        {
            _currentColumn = DefaultSort;
            _currentDirection = DefaultSortDirection;
            if (InitCallback != null)
            {
                InitCallback.Invoke(this);
            }

            int rank = 1;
            foreach (var item in Items)
            {
                item.Rank = rank;
                rank++;
            }
        }

        #endregion

        #region Event Callback


        private void OnPropertyChanged(object sender, EventArgs e)
        {
        }

        private void OnClickHeader(object sender, EventArgs e)
        {
            // A sender that is not a Button reaches OpenPopup as null.
            var img = sender as Button;
            OpenPopup(img);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        #endregion

        #region Search

        public void InitSearch()
        {
        }
        #endregion

        #region Sort


        /// <summary>
        /// Sort state, set by InitSource from the defaults and by every Sort call; OnSortUp,
        /// OnSortDown and UpdateRank sort by _currentColumn again.
        /// </summary>
        private string _currentColumn;
        private ListSortDirection _currentDirection;

        /// <summary>
        /// Sorts again by the current column and direction, for example after items were added or
        /// changed; it leaves each item's Rank value as it was.
        /// </summary>
        public void UpdateRank()
        {
            Sort(_currentColumn, _currentDirection);
        }

        private void Sort(string column, ListSortDirection direction)
        {
            // Sorts a copy because ObservableCollection has no in-place sort; the sorted copy is
            // written back below.
            var items = Items.ToList();
            items.Sort((x, y) =>
            {
                var xProp = GetProperty(x, column);
                var yProp = GetProperty(y, column);
                // Int32 and DateTime values compare by value; any other mix, including null,
                // compares by ToString text, where null orders before any string.
                if (xProp is Int32 && yProp is Int32)
                {
                    // Equal values return 0 before the sign is applied; otherwise, for 3 against 5
                    // descending, 3<5 gives -1, and multiplying by -1 gives 1, so 5 comes first.
                    return (Int32)xProp == (Int32)yProp ? 0 : ((Int32)xProp < (Int32)yProp ? -1 : 1) * (direction == ListSortDirection.Ascending ? 1 : -1);
                }
                else if(xProp is DateTime && yProp is DateTime)
                {
                    return DateTime.Compare((DateTime)xProp, (DateTime)yProp) * (direction == ListSortDirection.Ascending ? 1 : -1);
                }
                else
                {
                    // Text order follows string.Compare with the current culture; an empty or
                    // unknown column gives null for every item, so all pairs compare equal.
                    return string.Compare(xProp?.ToString(), yProp?.ToString()) * (direction == ListSortDirection.Ascending ? 1 : -1);
                }
            });

            // Refilling the same collection instance keeps bindings to Items attached; Clear
            // raises a Reset notification and each Add raises its own.
            Items.Clear();
            foreach (ISmartListItem i in items)
            {
                Items.Add(i);
            }
            _currentColumn = column;
            _currentDirection = direction;
        }

        /// <summary>
        /// Walks a dot-separated path: "Owner.Name" reads property Owner, then Name on that value.
        /// If any step has no such public property or yields null, the result is null.
        /// </summary>
        private object GetProperty(object o, string name)
        {
            string[] names = name.Split('.');
            foreach (var n in names)
            {
                o = o?.GetType().GetProperty(n)?.GetValue(o);
            }
            return o;
        }

        private void OpenPopup(Button button)
        {

        }

        private void ClosePopup()
        {
        }

        /// <summary>
        /// Popup action that sorts the most recent column in ascending order, then closes the
        /// popup.
        /// </summary>
        private void OnSortUp(object sender, EventArgs e)
        {
            Sort(_currentColumn, ListSortDirection.Ascending);
            ClosePopup();
        }

        /// <summary>
        /// Same as OnSortUp, but descending.
        /// </summary>
        private void OnSortDown(object sender, EventArgs e)
        {
            Sort(_currentColumn, ListSortDirection.Descending);
            ClosePopup();
        }

        private void OnSearch(string filter, bool perfectmatch)
        {
        }

        private bool FilterItem(object item)
        {
            return true;
        }
        #endregion
        #region SelectionChanged

        /// <summary>
        /// Passes the inner ListView's selection event on with the original sender and arguments
        /// unchanged, only when a handler is set.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (SelectionChanged!=null)
                SelectionChanged.Invoke(sender, e);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Selected
        public void SelectWithScroll(IEnumerable<ISmartListItem> items)
        {
        }
        #endregion
    }
}
