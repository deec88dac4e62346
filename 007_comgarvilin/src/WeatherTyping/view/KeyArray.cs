/*
 * Rebuilds a popup of labels from the local player's current keyboard each time it is shown: one
 * horizontal row per key line and one label per key top, sized from key widths by a fixed unit.
 * Hiding only closes it and leaves the old labels in place until the next show.
 */
using Xamarin.Forms;

using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The key layout of the local player's keyboard over the game page, key tops in their rows
    /// (sizes in key widths), home keys marked.
    /// </summary>
    public class KeyArray : Popup
    {
        /// <summary>
        /// Pixels per key width: a key 1.5 wide gets WidthRequest 60, and its Margin, the gap to
        /// its left, is scaled the same way.
        /// </summary>
        private const double KeyUnit = 40.0;

        private StackLayout _lines = new StackLayout { Spacing = 2 };

        public KeyArray()
        {
            BackgroundColor = Color.FromRgba(0x38, 0x46, 0x99, 0xC0);
            Padding = 4;
            Children.Add(_lines);
        }

        public void Show(bool show)
        {
            if (show)
            {
                // With no local player the keyboard is null, and Build then leaves the popup
                // empty.
                Build(WeatherTypingApplication.Instance.GetLocalPlayer()?.CurrentKeyboard);
            }
            IsOpen = show;
        }

        private void Build(InputKeyboardImpl keyboard)
        {
            // Cleared first so that repeated shows do not stack rows.
            _lines.Children.Clear();
            if (keyboard == null)
            {
                return;
            }
            foreach (InputKeyboardImpl.KeyLine line in keyboard.KeyLines)
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                foreach (InputKeyboardImpl.KeyTop key in line.KeyTops)
                {
                    row.Children.Add(new Label
                    {
                        Text = key.Label,
                        TextColor = key.IsHome ? Color.Yellow : Color.White,
                        Margin = new Thickness(key.Margin * KeyUnit, 0, 0, 0),
                        WidthRequest = key.Width * KeyUnit,
                        HeightRequest = key.Height * KeyUnit,
                        HorizontalTextAlignment = TextAlignment.Center,
                    });
                }
                _lines.Children.Add(row);
            }
        }
    }
}
