/*
 * Bindable model for one row of a menu list: an identifier, display name, description, a free tag
 * object and an editable flag that starts true. Each setter stores the value and then reports the
 * property's name through CallPropertyChanged, so bound views update.
 */
using com.garvilin.Common.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItem : INotifyPropertyChanged
    {
        private string _id = "";
        private string _name = "";
        private string _description = "";
        private bool _editable = true;
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value; CallPropertyChanged("ID");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value; CallPropertyChanged("Name");
            }
        }
        private object _tag;
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value; CallPropertyChanged("Tag");
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value; CallPropertyChanged("Description");
            }
        }
        public bool Editable
        {
            get
            {
                return _editable;
            }
            set
            {
                _editable = value; CallPropertyChanged("Editable");
            }
        }
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// It is protected, so derived rows can raise their own property names through it.
        /// </summary>
        protected void CallPropertyChanged(string arg)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(arg));
        }
        /// <summary>
        /// Returns Name, so a control that shows the item without a template displays its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
