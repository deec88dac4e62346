/*
 * A Grid used as one tab of CustomTabbedPage, carrying a title, one content view and its Index in
 * the tab bar. Setting Content swaps the old view for the new one among the grid's children, and
 * the host calls Added and Removed to relay Appearing and Disappearing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class CustomTabPage : Grid
	{
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create("Title", typeof(string), typeof(CustomTabPage), null, BindingMode.OneWay);

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public static readonly BindableProperty ContentProperty =
			BindableProperty.Create("Content", typeof(View), typeof(CustomTabPage), null, BindingMode.OneWay, null, OnChangeContent, null, null, null);
		/// <summary>
		/// Either value may be null: a null old value removes nothing, and a null new value leaves
		/// the grid empty.
		/// </summary>
		static void OnChangeContent(BindableObject bindable, object oldValue, object newValue)
		{
			var page = bindable as CustomTabPage;
			if (oldValue is View oldView)
				page.Children.Remove(oldView);
			if (newValue is View newView)
				page.Children.Add(newView);
		}

		public View Content
		{
			get => (View)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}

		public int Index { get; set; }
		public delegate void AppearingHandler(object sender, EventArgs e);
		public event AppearingHandler Appearing;

		public delegate void DisappearingHandler(object sender, EventArgs e);
		public event DisappearingHandler Disappearing;

		public async void Added(object sender, EventArgs e)
		{
			// The page stays transparent for 100 ms after Appearing fires and is then shown; the
			// caller regains control at the await.
			Opacity = 0;
			Appearing?.Invoke(sender, e);
			await Task.Delay(100);
			Opacity = 1;
		}

		public void Removed(object sender, EventArgs e)
		{
			Disappearing?.Invoke(sender, e);
		}
		public CustomTabPage()
		{
		}
	}
}
