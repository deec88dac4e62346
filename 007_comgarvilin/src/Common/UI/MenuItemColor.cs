/*
 * A model for a colour menu entry that holds the chosen colour and the callbacks invoked by
 * MenuItemColorUI. Unlike the setters in MenuItemBase, these properties raise no change
 * notification.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    public class MenuItemColor : MenuItemBase
    {
        public delegate void GotFocusHandler(object sender);

        public Primitive.Color SelectedColor
        {
            get;
            set;
        }
        public EventHandler ColorChanged
        {
            get;
            set;
        }

        public MenuItemBase.HelpHandler HelpClicked
        {
            get;
            set;
        }
    }
}
