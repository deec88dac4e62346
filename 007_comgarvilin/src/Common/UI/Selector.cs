using System;
using System.Collections;
using Xamarin.Forms;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Chooses one item of a list, with a button to add items and one to delete the chosen item.
    /// The owner adds and deletes in its Added and Deleted handlers; CanDelete may refuse an item,
    /// which disables the delete button while that item is chosen.
    /// </summary>
    public class Selector : StackLayout
    {
        /// <summary>
        /// An entry of the list, shown by its Name.
        /// </summary>
        public class Item
        {
            public string Name { get; set; } = "";
            public override string ToString()
            {
                return Name;
            }
        }

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Selector), null, propertyChanged: OnItemsSourceChanged);
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(Item), typeof(Selector), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
        public Item SelectedItem
        {
            get => (Item)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public delegate bool CanDeleteHandler(Item item);
        public delegate void DeletedHandler(object sender, Item item);
        public event CanDeleteHandler CanDelete;
        public event DeletedHandler Deleted;
        public event EventHandler Added;
        public event EventHandler SelectionChanged;

        private readonly Picker _picker;
        private readonly Button _delete;

        public Selector()
        {
            Orientation = StackOrientation.Horizontal;
            _picker = new Picker
            {
                ItemDisplayBinding = new Binding(nameof(Item.Name)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _picker.SelectedIndexChanged += (s, e) => SelectedItem = _picker.SelectedItem as Item;
            var add = new Button { Text = "+" };
            TooltipEffect.SetValue(add, ResourceManager.Instance.GetString("AddTips"));
            add.Clicked += (s, e) => Added?.Invoke(this, e);
            _delete = new Button { Text = "-", IsEnabled = false };
            TooltipEffect.SetValue(_delete, ResourceManager.Instance.GetString("DeleteTips"));
            _delete.Clicked += OnDelete;
            Children.Add(_picker);
            Children.Add(add);
            Children.Add(_delete);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var selector = (Selector)bindable;
            selector._picker.ItemsSource = (IList)newValue;
            selector._picker.SelectedItem = selector.SelectedItem;
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var selector = (Selector)bindable;
            selector._picker.SelectedItem = newValue;
            selector._delete.IsEnabled = selector.IsDeletable((Item)newValue);
            selector.SelectionChanged?.Invoke(selector, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the chosen item again and whether it may be deleted, after the owner changed the
        /// list in a way CanDelete looks at.
        /// </summary>
        public void Update()
        {
            _picker.SelectedItem = SelectedItem;
            _delete.IsEnabled = IsDeletable(SelectedItem);
        }

        private bool IsDeletable(Item item)
        {
            return item != null && (CanDelete == null || CanDelete(item));
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var item = SelectedItem;
            if (IsDeletable(item))
            {
                Deleted?.Invoke(this, item);
            }
        }
    }
}
