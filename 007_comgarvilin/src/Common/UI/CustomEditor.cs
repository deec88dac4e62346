/*
 * An Editor with two bindable flags, EnableEnter and ChangeInputTypes, which both default to true
 * and are one-way; this class only stores them for whatever reads them.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class CustomEditor : Editor
	{
		public static readonly BindableProperty EnableEnterProperty =
			BindableProperty.Create("EnableEnter", typeof(bool), typeof(CustomTabbedPage), true, BindingMode.OneWay);
		public bool EnableEnter
		{
			get => (bool)GetValue(EnableEnterProperty);
			set => SetValue(EnableEnterProperty, value);
		}

		public static readonly BindableProperty ChangeInputTypesProperty =
			BindableProperty.Create("ChangeInputTypes", typeof(bool), typeof(CustomTabbedPage), true, BindingMode.OneWay);
		public bool ChangeInputTypes
		{
			get => (bool)GetValue(ChangeInputTypesProperty);
			set => SetValue(ChangeInputTypesProperty, value);
		}
	}
}
