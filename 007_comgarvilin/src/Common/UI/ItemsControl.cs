/*
 * Stacks one view per item of a bound collection, built from ItemTemplate, and keeps the stack in
 * step with that collection. Setting ItemsSource rebuilds all children and moves the
 * CollectionChanged subscription from the old collection to the new one. Later change
 * notifications insert or remove children at the reported indexes. Changes to IsEnabled are pushed
 * down to the Buttons inside the stack, nested layouts included.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

using Xamarin.Forms;


namespace com.garvilin.Common.UI
{
	public class ItemsControl : StackLayout
	{
		/// <summary>
		/// コレクションの設定
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsControl), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(ItemsChanged));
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
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsControl));

		/// <summary>
		/// 要素テンプレートの設定
		/// </summary>
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		public ItemsControl() : base()
		{
			// Children sit directly against each other with no gap.
			base.Spacing = 0;
			base.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(this.IsEnabled))
			{
				SetEnabled(this, this.IsEnabled);
			}
		}
		/// <summary>
		/// Searches nested layouts recursively; only Buttons are changed, and they take this
		/// control's IsEnabled while other views keep their own setting.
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
		/// クリア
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
			ItemsControl itemsView = bindable as ItemsControl;

			// Children are dropped before the new items are built, so no views from the old
			// collection remain.
			itemsView.Children.Clear();

			if (oldValue != null && oldValue is INotifyCollectionChanged)
			{
				(oldValue as INotifyCollectionChanged).CollectionChanged -= itemsView.OnCollectionChanged;
			}

			if (newValue != null && newValue is INotifyCollectionChanged)
			{
				(newValue as INotifyCollectionChanged).CollectionChanged += itemsView.OnCollectionChanged;
			}

			if (newValue == null)
			{
				itemsView.UpdateChildrenLayout();
				itemsView.InvalidateLayout();
				return;
			}

			foreach (object item in (IEnumerable)newValue)
			{
				// The item is recorded on the template as the binding context, so the view that
				// CreateContent makes next is bound to that item; ItemTemplate has to be set
				// before items arrive.
				itemsView.ItemTemplate.SetValue(BindingContextProperty, item);
				View view = itemsView.ItemTemplate.CreateContent() as View;
				itemsView.Children.Add(view);
			}

			itemsView.UpdateChildrenLayout();
			itemsView.InvalidateLayout();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// On Reset every child is removed; nothing is rebuilt here unless the notification
			// also carries new items.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				Children.Clear();
			}

			// Removal, replacement and move take out the child at OldStartingIndex; for a Replace
			// or Move the new view is then inserted below.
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
					ItemTemplate.SetValue(BindingContextProperty, item);
					View view = ItemTemplate.CreateContent() as View;

					// Items are inserted one after another from NewStartingIndex, so two items
					// added at 3 land at 3 and 4 and keep their order.
					Children.Insert(n + e.NewStartingIndex, view);

					n++;
				}
			}

			UpdateChildrenLayout();
			InvalidateLayout();
		}

		/// <summary>
		/// Finds the item's position in ItemsSource by reference equality and returns the child at
		/// that position, which relies on the children following source order; returns null when
		/// the item is absent.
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
