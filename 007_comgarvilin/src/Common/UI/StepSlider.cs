/*
 * Extends a slider whose value handler snaps values to tenths and announces a changed display
 * text, built from the value and a unit that defaults to "%".
 */
using System;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class StepSlider : Slider
    {
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(
            "Unit", typeof(string), typeof(LevelBar), "%", BindingMode.OneWay);
        # region Methods

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public string Display
        {
            // Shows one decimal place then the unit, e.g. "3.5 %".
            get => string.Format("{0:0.0} {1}", this.Value, this.Unit);
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // For example, 3.46 becomes 34.6, rounds to 35, then gives 3.5.
            this.Value = Math.Round(e.NewValue / 0.1) * 0.1;
            this.OnPropertyChanged("Display");
        }

        #endregion Methods
    }
}
