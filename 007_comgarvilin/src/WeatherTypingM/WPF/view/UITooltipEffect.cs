/*
 * A Xamarin.Forms effect exported for WPF under the name TooltipEffect. When attached, it sets the
 * native control's ToolTip to the value from TooltipEffect.GetValue. When detached, it replaces
 * the ToolTip with an empty string.
 */
using com.garvilin.Common.UI;
using Xamarin.Forms.Platform.WPF;
using System;

[assembly: Xamarin.Forms.ExportEffect(typeof(WeatherTypingM.WPF.view.UITooltipEffect), nameof(TooltipEffect))]

namespace WeatherTypingM.WPF.view
{
    public class UITooltipEffect:PlatformEffect
    {
        protected override void OnAttached()
        {
            var value = TooltipEffect.GetValue(Element);
            try
            {
                Control.SetValue(System.Windows.FrameworkElement.ToolTipProperty, value);
            }
            catch (Exception)
            {
                // マニュアル表示でOnChildAddedOverrideの戻り値がなく例外発生するが無視
            }
        }

        protected override void OnDetached()
        {
            try
            {
                Control.SetValue(System.Windows.FrameworkElement.ToolTipProperty, "");
            }
            catch (Exception)
            {
                // マニュアル表示でOnChildAddedOverrideの戻り値がなく例外発生するが無視
            }
        }
    }
}
