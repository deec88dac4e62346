/*
 * Lays out one view per item of a bound collection in a Grid, giving each item its own star-sized
 * row, or its own column when Orientation is Horizontal, so the items share the space equally.
 * Setting ItemsSource clears the views and definitions, moves the CollectionChanged subscription
 * to the new collection and adds one definition per item. It then builds each view through
 * CreateView, which picks a template and places the view at its index. Change notifications insert
 * or remove views, resize the definition list to the child count and renumber every child's row or
 * column. Changes to IsEnabled reach the Buttons in nested layouts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class ItemsControlFill : Grid
	{
		/// <summary>
		/// コレクションの設定
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsControlFill), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(ItemsChanged));

		/// <summary>
		/// コレクションの設定
		/// </summary>
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// 要素テンプレートの設定
		/// </summary>
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsControlFill));

		/// <summary>
		/// 要素テンプレートの設定
		/// </summary>
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}


		/// <summary>
		/// Chooses whether items stack as rows (Vertical, the default) or sit side by side as
		/// columns (Horizontal).
		/// </summary>
		public enum ItemsControlOrientation
		{
			Vertical,
			Horizontal
		}

		/// <summary>
		/// 排列の設定
		/// </summary>
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ItemsControlOrientation), typeof(ItemsControlFill), ItemsControlOrientation.Vertical);
		/// <summary>
		/// 排列の設定
		/// </summary>
		public ItemsControlOrientation Orientation
		{
			get { return (ItemsControlOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public ItemsControlFill() : base()
		{
			this.PropertyChanged += OnPropertyChanged;
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(this.IsEnabled))
			{
				SetEnabled(this, this.IsEnabled);
			}
		}
		/// <summary>
		/// Only Buttons are switched, to this control's IsEnabled; nested layouts are searched
		/// recursively.
		/// </summary>
		void SetEnabled(Layout<View> layout, bool value)
		{
			foreach(View c in layout.Children)
			{
				if(c is Button)
				{
					c.IsEnabled = this.IsEnabled;
				}
				else if(c is Layout<View>)
				{
					SetEnabled(c as Layout<View>, value);
				}
			}
		}

		/// <summary>
		/// Clear
		/// </summary>
		public void Clear()
		{
			Children.Clear();
		}

		/// <summary>
		/// ItemsSourceの変更
		/// </summary>
		/// <param name="bindable"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			ItemsControlFill itemsView = bindable as ItemsControlFill;

			itemsView.Children.Clear();

			if (oldValue != null && oldValue is INotifyCollectionChanged)
			{
				(oldValue as INotifyCollectionChanged).CollectionChanged -= itemsView.OnCollectionChanged;
			}

			if (newValue != null && newValue is INotifyCollectionChanged)
			{
				(newValue as INotifyCollectionChanged).CollectionChanged += itemsView.OnCollectionChanged;
			}

			// Definitions from the previous source are removed too, so the grid holds exactly one
			// track per new item.
			itemsView.ColumnDefinitions.Clear();
			itemsView.RowDefinitions.Clear();

			if (newValue == null)
			{
				itemsView.UpdateChildrenLayout();
				itemsView.InvalidateLayout();
				return;
			}

			// This first pass only turns the item count into star definitions; views are created
			// in a second pass that passes each one its index.
			foreach (object item in (IEnumerable)newValue)
			{
				if (itemsView.Orientation == ItemsControlOrientation.Horizontal)
				{
					itemsView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				}
				else
				{
					itemsView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				}
			}

			int n = 0;
			foreach (object item in newValue as IEnumerable)
			{
				View view = itemsView.CreateView(newValue as IEnumerable, n, item);

				itemsView.Children.Add(view);

				n++;
			}

			itemsView.UpdateChildrenLayout();
			itemsView.InvalidateLayout();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A Reset carries no items, so every view is built again from the source.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// Passing the same collection as old and new value unsubscribes and then
				// resubscribes it, so a single handler stays attached while views and definitions
				// are rebuilt.
				ItemsChanged(this, ItemsSource, ItemsSource);
				return;
			}

			// The child at OldStartingIndex is removed; for a Replace or Move the new view is then
			// inserted below.
			if (e.OldItems != null)
			{
				//	子要素の削除
				Children.RemoveAt(e.OldStartingIndex);
			}

			// Process added items
			if (e.NewItems != null)
			{
				int n = 0;
				foreach (object item in e.NewItems)
				{
					// The collection that raised the event is handed to CreateView as the list,
					// together with the item's final index.
					View view = CreateView(sender as IEnumerable, n + e.NewStartingIndex, item);

					Children.Insert(n + e.NewStartingIndex, view);

					n++;
				}
			}

			// One star definition per item, and each view placed at its position.
			if (Orientation == ItemsControlOrientation.Horizontal)
			{
				// Tracks are added or dropped at the end until their count equals the number of
				// children.
				while (ColumnDefinitions.Count < Children.Count)
				{
					ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				}
				while (ColumnDefinitions.Count > Children.Count)
				{
					ColumnDefinitions.RemoveAt(ColumnDefinitions.Count - 1);
				}
			}
			else
			{
				while (RowDefinitions.Count < Children.Count)
				{
					RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				}
				while (RowDefinitions.Count > Children.Count)
				{
					RowDefinitions.RemoveAt(RowDefinitions.Count - 1);
				}
			}
			// Inserting or removing shifts later items, so every child is renumbered: with three
			// rows and one item inserted at 1, the grid grows to four rows and the children get
			// rows 0 to 3 in their new order.
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].SetValue(Orientation == ItemsControlOrientation.Horizontal ? ColumnProperty : RowProperty, i);
			}

			UpdateChildrenLayout();
			InvalidateLayout();
		}

		/// <summary>
		/// Uses ItemTemplate directly unless it is a DataTemplateSelector. A
		/// TemplateSelectorOddEven is first given the whole list, then the selector picks a
		/// template for the item, and a null choice falls back to ItemTemplate itself.
		/// </summary>
		View CreateView(IEnumerable list, int index, object item)
		{
			DataTemplate itemTemplate = null;

			if (ItemTemplate is DataTemplateSelector)
			{
				DataTemplateSelector selector = ItemTemplate as DataTemplateSelector;

				if(selector is TemplateSelectorOddEven)
				{
					(selector as TemplateSelectorOddEven).Collection = list;
				}

				itemTemplate = selector?.SelectTemplate(item, this);
			}

			if (itemTemplate == null)
			{
				itemTemplate = ItemTemplate;
			}

			View view = itemTemplate.CreateContent() as View;

			// Here the binding context is set on the created view itself, and the view goes into
			// the row or column given by index under the current Orientation.
			view.SetValue(BindingContextProperty, item);
			view.SetValue(Orientation == ItemsControlOrientation.Horizontal ? ColumnProperty : RowProperty, index);
			return view;
		}

		/// <summary>
		/// Matches by reference against ItemsSource and returns the child at the same position,
		/// which works because the children follow source order; returns null if the item is not
		/// found.
		/// </summary>
		public View ContainerFromItem(object o)
		{
			int n = 0;

			foreach (object item in this.ItemsSource)
			{
				if (o == item)
				{
					return this.Children[n];
				}

				n ++;
			}

			return null;
		}
	}
}
