/*
 * A base model for menu entries that announces changes through INotifyPropertyChanged so that
 * views can bind to it. Each notifying setter raises PropertyChanged for its own name. ID and
 * Error also announce the values derived from them, HelpID and IsError. Setters raise the event
 * even when the value does not change. The layout sizes are plain auto-properties and raise
 * nothing.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class MenuItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                CallPropertyChanged(nameof(ID));
                // HelpID is computed from _id, so it is announced here too; ID "volume" gives
                // HelpID "volume_help".
                CallPropertyChanged(nameof(HelpID));
            }
        }
        public string HelpID
        {
            get
            {
                return _id + "_help";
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
                _name = value;
                CallPropertyChanged(nameof(Name));
            }
        }

        public double LabelGrid { get; set; }
        public double LabelSize { get; set; }
        public double InputGrid { get; set; }
        public double InputSize { get; set; }
        public double InputHeight { get; set; }

        public delegate void HelpHandler(object sender);

        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
                CallPropertyChanged(nameof(Tag));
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
                _description = value;
                CallPropertyChanged(nameof(Description));
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                CallPropertyChanged(nameof(IsEnabled));
            }
        }
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                CallPropertyChanged(nameof(Error));
                // IsError is computed from _error, so it is announced with it.
                CallPropertyChanged(nameof(IsError));
            }
        }
        public bool IsError
        {
            get
            {
                // Null and empty mean no error, and any other text, even whitespace, counts as an
                // error.
                return _error != null && !_error.Equals(string.Empty);
            }
        }
        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                _isShow = value;
                CallPropertyChanged(nameof(IsShow));
            }
        }

        /// <summary>
        /// The strings start empty instead of null, so a new item has HelpID "_help" and Name "".
        /// _error starts null, so IsError starts false.
        /// </summary>
        private string _id = "";
        private string _name = "";
        private string _description = "";
        private bool _isEnabled = true;
        private bool _isShow = true;
        private object _tag;
        private string _error;

        protected void CallPropertyChanged(string arg)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(arg));
        }

        /// <summary>
        /// Text conversion of an item shows its Name, and gives null if Name was set to null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
