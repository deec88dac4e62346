using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Float Panel
    /// </summary>
    public class FloatPanel :  Grid
    {
        public static readonly BindableProperty RootProperty =
            BindableProperty.Create("Root",
                                    typeof(VisualElement),
                                    typeof(FloatPanel),
                                    null,
                                    BindingMode.TwoWay);
        /// <summary>
        /// ルートオブジェクト
        /// </summary>
        public VisualElement Root
        {
            get
            {
                return (VisualElement)GetValue(RootProperty);
            }
            set
            {
                SetValue(RootProperty, value);
            }
        }

        private double _left;
        private double _top;

        /// <summary>
        /// Resets the accumulated offset to the press point at the start of a drag.
        /// </summary>
        public void OnPressed(double x, double y)
        {
            _left = x;
            _top = y;
        }

        public void OnReleased(double x, double y)
        {
            _left = 0;
            _top = 0;
        }

        public void OnMove(double x, double y)
        {
            // Move deltas accumulate from the press point, and the running total is added to the
            // current margin on each move.
            _left += x;
            _top += y;
            double left = _left;
            double top = _top;
            if (left < 0)
            {
                left = 0;
            }
            // Clamps so the panel's right edge stays within Root; Root must be set before any
            // move.
            if (Margin.Left + left + Width > Root.Width)
            {
                // When the panel is wider than Root this becomes negative, placing it left of the
                // origin.
                left = Root.Width - Width;
            }
            if (top < 0)
            {
                top = 0;
            }
            if (Margin.Top + top + Height > Root.Height)
            {
                top = Root.Height - Height;
            }

            // Right and bottom margins are always zero, so positioning relies only on the left and
            // top offsets.
            Margin = new Thickness(Margin.Left + left, Margin.Top + top, 0, 0);
        }
    }
}
