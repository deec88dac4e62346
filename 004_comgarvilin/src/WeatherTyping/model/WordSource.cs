/*
 * Abstract base for a word book: four metadata strings exposed as change-notifying properties,
 * plus signing built on a subclass's byte serialization. Sign and Check both hand GetBinary's
 * bytes to the Signature key, so a stored signature is tied to exactly what GetBinary produces.
 * Subclasses supply word generation, clearing and that serialization.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model
{
    public abstract class WordSource : INotifyPropertyChanged
    {
        private string _name = "";
        private string _author = "";
        private string _language = "";
        private string _memo = "";

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties.
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Every set raises PropertyChanged with the property's name, even when the new
                // value equals the old one; the other three properties follow the same pattern.
                _name = value;
                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }
        public string Author
        {
            get
            {
                return _author;
            }
            set
            {
                _author = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Author"));
            }
        }
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Language"));
            }
        }
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                _memo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Memo"));
            }
        }
        #endregion

        public string Sign(Signature key)
        {
            return key.Sign(GetBinary());
        }
        /// <summary>
        /// Returns whatever the key's Verify reports for the current GetBinary bytes against the
        /// given signature string.
        /// </summary>
        public bool Check(Signature key, string signature)
        {
            return key.Verify(GetBinary(), signature);
        }

        abstract public Task<Words.Word> NextWord();

        abstract public void Clear();
        abstract public byte[] GetBinary();
    }
}
