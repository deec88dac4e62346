/*
 * Serves as the base for word lists. Subclasses supply words one at a time through NextWord, reset
 * with Clear and expose their content as bytes through GetBinary, which is what Sign and Check
 * work on. The name, author, language and memo setters raise PropertyChanged so bound views
 * refresh. The static ReadWordSourceInfo streams only the header of a word list's XML, stopping at
 * the first element that is not a known header field.
 */
#nullable enable
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace com.garvilin.WeatherTyping.model.word
{
    public abstract class WordSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public string? Path { get; set; }
        public DateTime Update { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }
        public string Author
        {
            get => _author;
            set
            {
                _author = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Author"));
            }
        }
        public string Language
        {
            get => _language;
            set
            {
                _language = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Language"));
            }
        }
        public string Memo
        {
            get => _memo;
            set
            {
                _memo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Memo"));
            }
        }

        private string _name = "";
        private string _author = "";
        private string _language = "";
        private string _memo = "";
        public string? Signature { get; set; }

        /// <summary>
        /// Signs the bytes from GetBinary with the given key and returns the result; storing it in
        /// Signature is left to the caller.
        /// </summary>
        public string Sign(Signature key)
        {
            return key.Sign(GetBinary());
        }

        /// <summary>
        /// Looks up a public key by Author. A list whose author has no known key passes unchecked;
        /// otherwise the stored Signature must verify against the bytes GetBinary returns now.
        /// </summary>
        public bool Check()
        {
            var key = KnownSignature.GetPublicKey(Author);
            if(key == null)
            {
                return true;
            }
            return key.Verify(GetBinary(), Signature!);
        }

        public abstract Task<Words.Word> NextWord();
        public abstract void Clear();
        public abstract byte[] GetBinary();

        public class Info
        {
            public int Version { get; set; }
            public string? Name { get; set; }
            public string? Author { get; set; }
            public string? Language { get; set; }
            public string? Memo { get; set; }
            public string? Signature { get; set; }
            /// <summary>
            /// Content holds the name of the first element that is not a header field, not its
            /// text.
            /// </summary>
            public string? Content { get; set; }
        }

        /// <summary>
        /// Example: &lt;List
        /// Version="2"&gt;&lt;Name&gt;A&lt;/Name&gt;&lt;Author&gt;B&lt;/Author&gt;&lt;Word&gt;…
        /// read with root List gives Version 2, Name A, Author B and Content Word, and returns
        /// before reading any word; if the root element never appears, Version stays 0.
        /// </summary>
        public static Info? ReadWordSourceInfo(string root, Stream s)
        {
            var info = new Info();
            using (var reader = XmlReader.Create(s))
            {
                // ReadFrom leaves the reader on the node after the element, so the next Read is skipped.
                var skipRead = false;
                while (skipRead || reader.Read())
                {
                    // The root element is handled with GetAttribute, which does not move the
                    // reader, so only non-root elements set skipRead.
                    skipRead = reader.NodeType == XmlNodeType.Element && reader.Name != root;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == root)
                        {
                            info.Version = 1;
                            var ver = reader.GetAttribute("Version");
                            // A missing or non-numeric Version attribute leaves the default of 1.
                            if (int.TryParse(ver, out int d))
                            {
                                info.Version = d;
                            }
                        }else if(reader.Name == "Name") {
                            info.Name = ((System.Xml.Linq.XNode.ReadFrom(reader)) as System.Xml.Linq.XElement)!.Value;
                        }else if(reader.Name == "Author") {
                            info.Author = ((System.Xml.Linq.XNode.ReadFrom(reader)) as System.Xml.Linq.XElement)!.Value;
                        }else if(reader.Name == "Language") {
                            info.Language = ((System.Xml.Linq.XNode.ReadFrom(reader)) as System.Xml.Linq.XElement)!.Value;
                        }else if(reader.Name == "Memo") {
                            info.Memo = ((System.Xml.Linq.XNode.ReadFrom(reader)) as System.Xml.Linq.XElement)!.Value;
                        }else if(reader.Name == "Signature") {
                            info.Signature = ((System.Xml.Linq.XNode.ReadFrom(reader)) as System.Xml.Linq.XElement)!.Value;
                        }else{
                            info.Content = reader.Name;
                            return info;
                        }
                    }
                }
            }
            return info;
        }
    }
}
