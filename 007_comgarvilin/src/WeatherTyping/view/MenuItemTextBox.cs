/*
 * Menu row with an editable text, a watermark and a handler that MenuItemTextBoxUI calls on text
 * changes.
 */
using com.garvilin.Common.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemTextBox : MenuItem
    {
        public string Watermark { get; set; }

        public string Text { get; set; }
        public TextChangedEventHandler TextChanged { get; set; }
    }
}
