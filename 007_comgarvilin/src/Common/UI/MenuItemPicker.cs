using System;
using System.Collections.ObjectModel;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Fixed-choice row model with a change callback and help. Text is shown while nothing is
    /// chosen; only Selected raises a change notice.
    /// </summary>
    public class MenuItemPicker : MenuItemBase
    {
        private Item _selected;

        public ObservableCollection<Item> Items { get; set; }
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
        public string Text { get; set; }
        public EventHandler ComboChanged { get; set; }
        public MenuItemBase.HelpHandler HelpClicked { get; set; }

        public class Item
        {
            /// <summary>
            /// Fields start empty rather than null, as in MenuItemComboBox.Item.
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
