/*
 * Shows a message inside the window rather than in a separate dialog. Show sets the text, rebuilds
 * the buttons and makes the control visible, then returns a task. A click on any button hides the
 * control and completes that task with the button's result, so callers await it.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.UI.WPF
{
    /// <summary>
    /// A message shown over its window until one of its buttons is pressed.
    /// </summary>
    public class MessagePanel : UserControl
    {
        public enum MessageBoxButton { ok, okCancel, yesNo }
        public enum MessageBoxImage { information, warning }
        public enum MessageBoxResult { ok, cancel, yes, no }

        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16) };
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Completed by the first button click. Each call to Show replaces it, so each returned
        /// task belongs to one showing.
        /// </summary>
        private TaskCompletionSource<MessageBoxResult> _result;

        public MessagePanel()
        {
            var panel = new DockPanel { Background = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, MinWidth = 300 };
            DockPanel.SetDock(_buttons, Dock.Bottom);
            panel.Children.Add(_buttons);
            panel.Children.Add(_text);
            // The half-transparent black border dims whatever lies under the control, while the
            // white panel stays centered on top.
            Content = new Border { Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), Child = panel };
            // Starts hidden; only Show makes it visible.
            Visibility = Visibility.Collapsed;
        }

        public async Task Show(string message)
        {
            await Show(message, MessageBoxButton.ok, MessageBoxImage.information, MessageBoxResult.ok);
        }

        /// <summary>
        /// Warning only changes the text color to dark red. The button whose result equals
        /// defaultResult becomes the default button, so Enter presses it; with yesNo and
        /// defaultResult ok, no button is default.
        /// </summary>
        public Task<MessageBoxResult> Show(string message, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            _result = new TaskCompletionSource<MessageBoxResult>();
            _text.Text = message;
            _text.Foreground = image == MessageBoxImage.warning ? Brushes.DarkRed : Brushes.Black;
            // Buttons from an earlier showing are dropped before the new set is added.
            _buttons.Children.Clear();
            switch (button)
            {
                case MessageBoxButton.ok:
                    AddButton("MessagePanel_ButtonOK", MessageBoxResult.ok, defaultResult);
                    break;
                case MessageBoxButton.okCancel:
                    AddButton("MessagePanel_ButtonOK", MessageBoxResult.ok, defaultResult);
                    AddButton("MessagePanel_ButtonCancel", MessageBoxResult.cancel, defaultResult);
                    break;
                case MessageBoxButton.yesNo:
                    AddButton("MessagePanel_ButtonYes", MessageBoxResult.yes, defaultResult);
                    AddButton("MessagePanel_ButtonNo", MessageBoxResult.no, defaultResult);
                    break;
            }
            Visibility = Visibility.Visible;
            return _result.Task;
        }

        private void AddButton(string key, MessageBoxResult result, MessageBoxResult defaultResult)
        {
            var b = new Button { Content = ResourceManager.Instance.GetString(key), Margin = new Thickness(8), MinWidth = 80, IsDefault = result == defaultResult };
            b.Click += (sender, e) =>
            {
                Visibility = Visibility.Collapsed;
                // TrySetResult does not throw if the task is already complete.
                _result.TrySetResult(result);
            };
            _buttons.Children.Add(b);
        }
    }
}
