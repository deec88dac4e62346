/*
 * A model for a combo-box menu entry: a list of Items, the selected item, free text with a length
 * limit, and callbacks for selection, text and help. Only Selected raises change notification; the
 * other properties are plain auto-properties.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class MenuItemComboBox : MenuItemBase
    {
        private Item _selected;

        public ObservableCollection<Item> Items
        {
            get;
            set;
        }
        public Item Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                CallPropertyChanged(nameof(Selected));

            }
        }
        public string Text
        {
            get;
            set;
        }
        public int MaxLength
        {
            get;
            set;
        }
        public EventHandler ComboChanged
        {
            get;
            set;
        }
        public EventHandler TextChanged
        {
            get;
            set;
        }
        public MenuItemBase.HelpHandler HelpClicked
        {
            get;
            set;
        }
        public string ErrorID
        {
            get
            {
                // This is built from ID on every get, so ID "size" gives "size_Error".
                return ID + "_Error";
            }
        }
        public class Item
        {
            /// <summary>
            /// The strings start empty, so a new Item never hands null to a binding.
            /// </summary>
            public Item()
            {
                Name = "";
                Tag = "";
                Description = "";
            }
            public virtual string Name { get; set; }
            public virtual object Tag { get; set; }
            public virtual string Description { get; set; }
        }
    }
}
