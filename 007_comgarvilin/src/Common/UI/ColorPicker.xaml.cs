/*
 * A view with a two-way bindable SelectedColor; OnNativeColorChanged stores a newly chosen color
 * and then raises NativeColorChanged.
 */
using System;

using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public partial class ColorPicker : View
	{
		public static readonly BindableProperty SelectedColorProperty =
			BindableProperty.Create("SelectedColor", typeof(Primitive.Color), typeof(ColorPicker), null, BindingMode.TwoWay);
		public Primitive.Color SelectedColor
		{
			get => (Primitive.Color)GetValue(SelectedColorProperty);
			set => SetValue(SelectedColorProperty, value);
		}

		public event EventHandler NativeColorChanged;

		public ColorPicker()
		{
			InitializeComponent();
		}

		public void OnNativeColorChanged(Primitive.Color color)
		{
			// The property is set before the event fires, so handlers already read the new color.
			SelectedColor = color;
			NativeColorChanged?.Invoke(this, new EventArgs());
		}
	}
}
