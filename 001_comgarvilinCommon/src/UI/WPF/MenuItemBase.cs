/*
 * Data models for menu entries: a notifying base holding ID, name, tag, description and
 * editability, plus subclasses describing text-box, combo-box and list-editing entries. Only the
 * base properties raise PropertyChanged; the subclass auto-properties raise nothing, so bindings
 * see their values only as read when the binding is made. The event-handler properties just hold
 * delegates that no code here invokes.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace com.garvilin.Common.UI.WPF
{
    /// <summary>
    /// メニューの基底アイテム
    /// </summary>
    public class MenuItemBase : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

		public string ID
		{
			get { return _id; }
			set { _id = value; CallPropertyChanged("ID"); }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; CallPropertyChanged("Name"); }
		}

		public object Tag
		{
			get { return _tag; }
			set { _tag = value; CallPropertyChanged("Tag"); }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; CallPropertyChanged("Description"); }
		}

		public bool Editable
		{
			get { return _editable; }
			// Raises "Editable" so bindings on Editable are notified.
			set { _editable = value; CallPropertyChanged("Editable"); }
		}

		/// <summary>
		/// Shared raise helper for subclasses; it does nothing when no handler is attached.
		/// </summary>
		protected void CallPropertyChanged(string arg)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(arg)); 
		}
		/// <summary>
		/// WPF shows this string when it renders the object without a template.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// The string fields start empty rather than null, Editable starts true, and Tag starts
		/// null.
		/// </summary>
		string _id = "";
		string _name = "";
		object _tag;
		string _description = "";
		bool _editable = true;
	}

	public class MenuItemTextBox : MenuItemBase
	{

		public string Watermark
		{
			get;
			set;
		}
		public string Text
		{
			get;
			set;
		}
		/// <summary>
		/// Stored delegate only; this class never raises or invokes it.
		/// </summary>
		public TextChangedEventHandler TextChanged
		{
			get;
			set;
		}

	}

    /// <summary>
    /// コンボボックス
    /// </summary>
    public class MenuItemComboBox : MenuItemBase
    {
        /// <summary>
        /// Leaves Items, Selected and Text null, so Items must be assigned before anything reads
        /// it.
        /// </summary>
        public MenuItemComboBox()
        {
        }

        /// <summary>
        /// コンボボックスの項目
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Name and Description start empty; both are virtual so derived item types can
            /// override them.
            /// </summary>
            public Item()
            {
                Name = "";
                Description = "";
            }
            public virtual string Name
            {
                get;
                set;
            }
            public virtual string Description
            {
                get;
                set;
            }
        }

        /// <summary>
        /// コンボボックスのリスト
        /// </summary>
        public ObservableCollection<Item> Items
        {
            get;
            set;
        }

        /// <summary>
        /// 選択したコンボボックスの項目
        /// </summary>
        public Item Selected
        {
            get;
            set;
        }

        /// <summary>
        /// テキストボックスのテキスト
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// 編集可能かどうか
        /// </summary>
        public bool IsEditable
        {
            get;
            set;
        }

        /// <summary>
        /// コンボボックス変更時のイベントハンドラ
        /// </summary>
        public SelectionChangedEventHandler ComboChanged
        {
            get;
            set;
        }

        /// <summary>
        /// テキストボックス変更時のイベントハンドラ
        /// </summary>
        public TextChangedEventHandler TextChanged
        {
            get;
            set;
        }
    }

    /// <summary>
    /// リストボックスの要素編集
    /// </summary>
    public class MenuItemMultiEdit : MenuItemBase
    {
        public ObservableCollection<ISmartListItem> Contents
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike MenuItemComboBox.Items, Contents starts as an empty collection, so items can be
        /// added right away.
        /// </summary>
        public MenuItemMultiEdit()
        {
            Contents = new ObservableCollection<ISmartListItem>();
        }
    }
}
