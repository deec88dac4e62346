using System;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Text entry row model with a length limit, a change callback and help. Text follows what is
    /// typed but raises no change notice.
    /// </summary>
    public class MenuItemTextBox : MenuItemBase
    {
        public string Text { get; set; }
        public int MaxLength { get; set; }
        public EventHandler<TextChangedEventArgs> TextChanged { get; set; }
        public MenuItemBase.HelpHandler HelpClicked { get; set; }
    }
}
