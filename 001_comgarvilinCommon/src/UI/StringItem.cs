/*
 * Holds one editable string for a smart list row. Rank is a plain property.
 */
namespace com.garvilin.Common.UI
{
    public class StringItem : ISmartListItem, System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                // Raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Content"));
            }
        }
        private string _content = "";

        public int Rank { get; set; }

        #endregion
    }
}
