/*
 * A behavior for Entry with a bindable MaxLength, defaulting to 255, a static _password regex, and
 * a TextChanged handler that reads the entry's text; detaching removes that handler from the
 * entry.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class EntryBehavior : Behavior<Entry>
	{
		public static readonly BindableProperty MaxLengthProperty =
			BindableProperty.Create("MaxLength", typeof(int), typeof(EntryBehavior), 255, BindingMode.OneWay);
		public int MaxLength
		{
			get => (int)GetValue(MaxLengthProperty);
			set => SetValue(MaxLengthProperty, value);
		}

		static Regex _password = new Regex(@"^[a-zA-Z0-9 !""#$%&'()-=^~\|`@{\[+;*:}\]<,>.?/_]*$");
		void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			var entry = sender as Entry;
			// The sender is cast with as, so a sender that is not an Entry is ignored.
			if (entry != null)
			{
				var tmp = entry.Text;
			}
		}

		protected override void OnDetachingFrom(Entry bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= OnEntryTextChanged;
		}
	}
}
