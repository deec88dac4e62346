/*
 * A behavior for Editor with a bindable MaxLength, defaulting to 255, and a static _password
 * regex; detaching unhooks OnEditorTextChanged from the editor.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public partial class EditorBehavior : Behavior<Editor>
	{
		public static readonly BindableProperty MaxLengthProperty =
			BindableProperty.Create("MaxLength", typeof(int), typeof(EntryBehavior), 255, BindingMode.OneWay);
		public int MaxLength
		{
			get => (int)GetValue(MaxLengthProperty);
			set => SetValue(MaxLengthProperty, value);
		}
		static Regex _password = new Regex(@"^[a-zA-Z0-9 !""#$%&'()-=^~\|`@{\[+;*:}\]<,>.?/_]*$");
		protected override void OnDetachingFrom(Editor bindable)
		{
			base.OnDetachingFrom(bindable);
			// Unhooking on detach keeps the editor from still calling this behavior afterwards.
			bindable.TextChanged -= OnEditorTextChanged;
		}
	}
}
