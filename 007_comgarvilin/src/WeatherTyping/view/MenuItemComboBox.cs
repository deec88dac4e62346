/*
 * Menu row that offers a list of choices. It holds the choices, the chosen one, and a handler that
 * MenuItemComboBoxUI calls when the combo selection changes. These auto-properties raise no change
 * notification.
 */
using com.garvilin.Common.UI;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemComboBox : MenuItem
    {
        public ObservableCollection<Item> Items { get; set; }

        public Item Selected { get; set; }
        public SelectionChangedEventHandler ComboChanged { get; set; }

        /// <summary>
        /// Choice entry whose Name and Description start as empty strings; both are virtual so
        /// derived entries can supply their own.
        /// </summary>
        public class Item
        {
            public Item()
            {
                Name = "";
                Description = "";
            }
            public virtual string Name { get; set; }
            public virtual string Description { get; set; }
        }
    }
}
