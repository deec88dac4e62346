/*
 * A Grid that is dragged inside a Root element by changing its top-left Margin. A caller feeds
 * pointer events: OnPressed, then OnMove with each movement delta, then OnReleased. Each move
 * shifts the margin and clamps it so the panel stays within Root's width and height.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Float Panel
    /// </summary>
    public class FloatPanel :  Grid
    {
        /// <summary>
        /// Must be set before the first OnMove, which reads its width and height.
        /// </summary>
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
            // _left and _top keep the total from the press point; each move's own delta is added to
            // the current margin, clamped to Root.
            _left += x;
            _top += y;
            double left = x;
            double top = y;
            // Example: Margin.Left 10 and delta -30 clamp to -10, so the margin becomes 0.
            if (Margin.Left + left < 0)
            {
                left = -Margin.Left;
            }
            // Runs after the left check, so a panel wider than Root ends at Root's right edge.
            // Example: Root width 300, Width 100, Margin.Left 180, delta 50 clamps to 20, giving
            // 200.
            if (Margin.Left + left + Width > Root.Width)
            {
                left = Root.Width - Width - Margin.Left;
            }
            if (Margin.Top + top < 0)
            {
                top = -Margin.Top;
            }
            if (Margin.Top + top + Height > Root.Height)
            {
                top = Root.Height - Height - Margin.Top;
            }

            // Right and bottom margins are zeroed so only Left and Top set the position.
            Margin = new Thickness(Margin.Left + left, Margin.Top + top, 0, 0);
        }
    }
}
