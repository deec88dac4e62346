using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// The popup MainWindow shows over itself while a long job (saving an input method) runs.
    /// </summary>
    public class Progress : Popup
    {
        private readonly TextBlock _message = new TextBlock { Margin = new Thickness(24, 16, 24, 16) };

        public string Message
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        public Progress()
        {
            Child = new Border { Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = _message };
        }
    }
}
