/*
 * A content page that draws its own tab bar above a content area: row 0 holds a background BoxView
 * under a horizontal StackLayout of buttons, and row 1 holds the current CustomTabPage. ChangePage
 * greys the old tab's button, calls its Removed and takes it out of the grid, then puts the new
 * page in row 1, colors its button with BarTextColor, calls Added and raises CurrentPageChanged.
 * Pages live in Children, whose changes go to OnPagesChanged.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
namespace com.garvilin.Common.UI
{
	public partial class CustomTabbedPage : ContentPage
	{
		CustomTabPage _currentPage;
		/// <summary>
		/// Assigning CurrentPage runs the whole ChangePage sequence rather than only storing the
		/// field.
		/// </summary>
		public CustomTabPage CurrentPage { get { return _currentPage; } set { ChangePage(value); } }
		public delegate void CurrentPageChangedHandler(object sender, EventArgs e);
		public event CurrentPageChangedHandler CurrentPageChanged;
		Grid _root;
		BoxView _barBack;
		public static readonly BindableProperty BarTextColorProperty =
			BindableProperty.Create("BarTextColor", typeof(Color), typeof(CustomTabbedPage), default(Color), BindingMode.OneWay, null, OnBarTextColorChanged, null, null, null);
		static void OnBarTextColorChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

		public Color BarTextColor
		{
			get => (Color)GetValue(BarTextColorProperty);
			set => SetValue(BarTextColorProperty, value);
		}

		public static readonly BindableProperty BarBackgroundColorProperty =
			BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(CustomTabbedPage), default(Color), BindingMode.OneWay, null, OnBarBackgroundColorChanged, null, null, null);
		// Backgroundœ‚ª2“xÝ’è‚³‚ê‚é‚±‚Æ‚ª‚ ‚é
		static void OnBarBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = bindable as CustomTabbedPage;
			// Only the box behind the bar is recolored; the bar itself stays transparent.
			page._barBack.BackgroundColor = (newValue as Color?).Value;
		}
		public Color BarBackgroundColor
		{
			get => (Color)GetValue(BarBackgroundColorProperty);
			set => SetValue(BarBackgroundColorProperty, value);
		}

		StackLayout _bar;
		public ObservableCollection<CustomTabPage> Children { get; set; } = new ObservableCollection<CustomTabPage>();
		public CustomTabbedPage()
		{
			_root = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};

			// BarBackgroundColor still has its default here; later assignments reach the box
			// through OnBarBackgroundColorChanged.
			_barBack = new BoxView
			{
				BackgroundColor = BarBackgroundColor,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};
			_barBack.SetValue(Grid.RowProperty, 0);
			_bar = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(10, 0, 0, 0),
				BackgroundColor = Color.Transparent,
			};
			_bar.SetValue(Grid.RowProperty, 0);

			_root.Children.Add(_barBack);
			_root.Children.Add(_bar);

			Content = _root;
			Children.CollectionChanged += OnPagesChanged;
		}

		public void ChangePage(CustomTabPage page)
		{
			// ŒÃ‚¢ƒy[ƒW‚ÌŒãn––
			if (_currentPage != null)
			{
				// Index is used as a position in _bar.Children, so each page's Index must match
				// the position of its button.
				var templabel = _bar.Children[_currentPage.Index] as Button;
				templabel.TextColor = Color.Gray;
				_currentPage.Removed(this, new EventArgs());
				_root.Children.Remove(_currentPage);
			}

			// V‚µ‚¢ƒy[ƒW‚Ì‘O“n––
			_currentPage = page;
			// Row 1 is the star-sized row under the bar, so the page takes the remaining height.
			page.SetValue(Grid.RowProperty, 1);
			_root.Children.Add(page);

			// V‚µ‚¢ƒ‰ƒxƒ‹‚Ì•`‰æ
			var label = _bar.Children[page.Index] as Button;
			label.TextColor = BarTextColor;
			_currentPage.Added(this, new EventArgs());

			CurrentPageChanged?.Invoke(this, new EventArgs());
		}

	}
}
