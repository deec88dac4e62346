/*
 * A Picker with bindable ID, Text and MaxLength properties; assigning a new Text raises
 * TextChanged through the property's change callback.
 */
using System;

using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public partial class ComboBox : Picker
	{
		/// <summary>
		/// ID defaults to an empty string and, being one-way, is not written back to its source.
		/// </summary>
		public static readonly BindableProperty IDProperty =
			BindableProperty.Create("ID", typeof(string), typeof(ComboBox), "", BindingMode.OneWay);
		public string ID
		{
			get => (string)GetValue(IDProperty);
			set => SetValue(IDProperty, value);
		}
		public event EventHandler TextChanged;
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create("Text", typeof(string), typeof(ComboBox), "", BindingMode.OneWay, null, OnTextChangedInner, null, null, null);
		/// <summary>
		/// Xamarin calls this only when the value really changes, so setting the same string again
		/// raises no TextChanged.
		/// </summary>
		private static void OnTextChangedInner(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as ComboBox).TextChanged?.Invoke(bindable, new EventArgs());
		}
		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public static readonly BindableProperty MaxLengthProperty =
			BindableProperty.Create("MaxLength", typeof(int), typeof(ComboBox), 255, BindingMode.OneWay);
		public int MaxLength
		{
			get => (int)GetValue(MaxLengthProperty);
			set => SetValue(MaxLengthProperty, value);
		}
		public ComboBox()
		{
			InitializeComponent();
		}
	}
}
