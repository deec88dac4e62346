/*
 * Caps an attached Editor's text at MaxLength by trimming it after each change.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public partial class EditorBehavior
	{
		protected override void OnAttachedTo(Editor bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += OnEditorTextChanged;
		}

		/// <summary>
		/// Text beyond MaxLength is cut off.
		/// </summary>
		void OnEditorTextChanged(object sender, TextChangedEventArgs e)
		{
			var editor = sender as Editor;
			// Assigning the trimmed text raises TextChanged again. That pass finds the length
			// within the limit and stops.
			if (editor != null && editor.Text != null && editor.Text.Length > MaxLength)
			{
				editor.Text = editor.Text.Substring(0, MaxLength);
			}
		}
	}
}
