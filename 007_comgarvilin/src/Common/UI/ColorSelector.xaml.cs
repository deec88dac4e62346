/*
 * A content view offering the fixed nine-color palette held in the static Colors collection, whose
 * entries get localized names at construction. The constructor names the entries, builds the XAML,
 * then binds the inner _picker's SelectedColor two-way to this view's SelectedColor, so a change
 * on either side reaches the other. When the selection changes, OnColorChanged tints _selector's
 * text with the chosen color and forwards the event through ColorChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

using Xamarin.Forms;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.UI
{
	public partial class ColorSelector : ContentView
	{
		public static readonly BindableProperty IDProperty =
			BindableProperty.Create("ID", typeof(string), typeof(ColorSelector), null, BindingMode.TwoWay);
		public string ID
		{
			get => (string)GetValue(IDProperty);
			set => SetValue(IDProperty, value);
		}

		public static readonly BindableProperty SelectedColorProperty =
			BindableProperty.Create("SelectedColor", typeof(Primitive.Color), typeof(ColorSelector), null, BindingMode.TwoWay);
		public Primitive.Color SelectedColor
		{
			get => (Primitive.Color)GetValue(SelectedColorProperty);
			set => SetValue(SelectedColorProperty, value);
		}
		public class ColorItem
		{
			public ColorItem()
			{
				Name = "";
			}
			public virtual string Name { get; set; }
			public virtual Primitive.Color RGB { get; set; }
		}
		/// <summary>
		/// Shared by every instance and by ColorItemConverter; InitColor names these entries by
		/// position, so their order matters.
		/// </summary>
		public static ObservableCollection<ColorItem> Colors = new ObservableCollection<ColorItem>
		{
			new ColorItem { RGB=new Primitive.Color (245,98,5) },
			new ColorItem { RGB=new Primitive.Color (84,230,114) },
			new ColorItem { RGB=new Primitive.Color (150,150,255) },
			new ColorItem { RGB=new Primitive.Color (0,0,0) },
			new ColorItem { RGB=new Primitive.Color (224,57,210) },
			new ColorItem { RGB=new Primitive.Color (230,255,33) },
			new ColorItem { RGB=new Primitive.Color (170,170,170) },
			new ColorItem { RGB=new Primitive.Color (230,150,0) },
			new ColorItem { RGB=new Primitive.Color (180,70,70) },
		};

		public event EventHandler ColorChanged;
		public ColorSelector()
		{
			// Names first: the picker takes them when its list is bound.
			InitColor();
			InitializeComponent();
			// With this view as binding context, "SelectedColor" resolves to this view's own
			// property.
			_picker.BindingContext = this;
			_picker.SetBinding(ColorPicker.SelectedColorProperty, new Binding("SelectedColor", BindingMode.TwoWay));
		}

		void InitColor()
		{
			// Every construction renames the same static items with the current resource strings;
			// the nine lookups must stay in the order of the entries in Colors.
			int pos = 0;
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorRed");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorGreen");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorBlue");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorBlack");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorPurple");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorYellow");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorGray");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorOrange");
			Colors[pos++].Name = ResourceManager.Instance.GetString("ColorBrown");
		}

		void OnColorChanged(object sender, EventArgs e)
		{
			ColorItem selection = _selector.SelectedItem as ColorItem;
			if (selection != null)
			{
				// The 0–255 components are scaled to the 0–1 doubles that Xamarin Color takes,
				// e.g. 245 / 255 ≈ 0.96.
				_selector.TextColor = new Color(
					(double)selection.RGB.R / 255,
					(double)selection.RGB.G / 255,
					(double)selection.RGB.B / 255);
			}
			ColorChanged?.Invoke(this, e);
		}
	}
}
