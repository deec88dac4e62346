/*
 * A bindable player menu entry holding a name, a watermark, a text-changed handler and a picked
 * color, from which an opaque display brush is derived.
 */
using System.Windows.Controls;
using System.Windows.Media;

using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;

using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemPlayer : MenuItemBase
    {
        public string PlayerName { get; set; }
        public string PlayerNameWatermark { get; set; }
        public TextChangedEventHandler TextChanged { get; set; }

        Color _pickedColor;
        public Color PickedColor
        {
            get
            {
                return _pickedColor;
            }
            set
            {
                // Both names are raised because FillColor is computed from this value and has no
                // setter of its own.
                _pickedColor = value;
                CallPropertyChanged("PickedColor");
                CallPropertyChanged("FillColor");
            }
        }

        public Brush FillColor
        {
            get
            {
                // A new brush is built on each read, with alpha fixed at 0xff so only R, G and B
                // come from the picked color.
                return new SolidColorBrush( new System.Windows.Media.Color(){ A = 0xff, R = this.PickedColor.R, G = this.PickedColor.G, B = this.PickedColor.B } );
            }
        }
    }
}
