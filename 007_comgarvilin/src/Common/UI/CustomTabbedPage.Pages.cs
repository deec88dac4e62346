using System.Collections.Specialized;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public partial class CustomTabbedPage
	{
		/// <summary>
		/// Rebuilds the tab bar from Children: one button per page, in order, each page's Index set
		/// to its button's position. A button shows its page when clicked.
		/// </summary>
		void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_bar.Children.Clear();
			for (int i = 0; i < Children.Count; i++)
			{
				var page = Children[i];
				page.Index = i;
				var button = new Button
				{
					Text = page.Title,
					TextColor = page == _currentPage ? BarTextColor : Color.Gray,
					BackgroundColor = Color.Transparent,
				};
				button.Clicked += (s, a) => ChangePage(page);
				_bar.Children.Add(button);
			}
		}
	}
}
