/*
 * Animates a trigger's target over 500 ms at a 16 ms rate. With From set to 1 it fades the element
 * out, and with From set to 0 it sets opacity to 1.
 */
using com.garvilin.Common.UI;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public class FaderAction : TriggerAction<VisualElement>
    {
        /// <summary>
        /// 0:見える、1:隠す
        /// </summary>
        public int From { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            sender.Animate("FaderAction", new Animation(d => {
                if (From == 1 && d > 0.5)
                {
                    // During the first half opacity is left unchanged. After that it falls
                    // linearly: d = 0.75 gives 0.5, and d = 1 gives 0.
                    sender.Opacity = 2 - d * 2;
                }
                if (From == 0 && d == 0)
                {
                    sender.Opacity = 1;
                }
            }, 0, 1),16,500, Easing.Linear);
        }
    }
}
