/*
 * A Xamarin.Forms effect exported for WPF under the group "com.garvilin" and the name TestEffect.
 * When attached, it copies the name from TestEffect.GetName onto the native control's
 * FrameworkElement.Name. When detached, it resets that name to an empty string.
 */
using com.garvilin.Common.Test;
using System;

using Xamarin.Forms.Platform.WPF;
using Forms = Xamarin.Forms;

[assembly: Forms.ResolutionGroupName("com.garvilin")]
[assembly: Forms.ExportEffect(typeof(WeatherTypingM.WPF.test.UITestEffect), nameof(com.garvilin.Common.Test.TestEffect))]

namespace WeatherTypingM.WPF.test
{
    public class UITestEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var name = TestEffect.GetName(Element);
            try
            {
                Control.SetValue(System.Windows.FrameworkElement.NameProperty, name);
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
                Control.SetValue(System.Windows.FrameworkElement.NameProperty, "");
            }
            catch (Exception)
            {
                // マニュアル表示でOnChildAddedOverrideの戻り値がなく例外発生するが無視
            }
        }
    }
}
