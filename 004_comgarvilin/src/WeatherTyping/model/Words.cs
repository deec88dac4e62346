/*
 * Words is a thin wrapper over a WordSource: Init stores the source, and NextWord, Clear and the
 * three name properties forward to it. Init must run before NextWord or the properties, because
 * they use the source without a null check; only Clear tolerates a missing source. The nested Word
 * is the item stored in WordSourceLocal's part lists, and WordSelector compares words by exact
 * Kanji and Hira.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model
{
    public class Words
    {
        private WordSource _source;

        public class WordSelector : IEqualityComparer<Word>
        {
            public bool Equals(Word x, Word y)
            {
                return x.Kanji == y.Kanji && x.Hira == y.Hira;
            }

            public int GetHashCode(Word obj)
            {
                // Equal words have identical strings, so their lowercased hashes match too. Words
                // that differ only in case may share a hash but still compare unequal.
                return obj.Kanji.ToLower().GetHashCode() + obj.Hira.ToLower().GetHashCode();
            }
        }

        public class Word : Common.UI.ISmartListItem, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// GetBinary reads these public fields directly, and assigning them skips
            /// PropertyChanged.
            /// </summary>
            public string _kanji = "";
            public string _hira = "";
            public string Kanji
            {
                get
                {
                    return _kanji;
                }
                set
                {
                    _kanji = value;
                    if(PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(Kanji)));
                }
            }

            public string Hira
            {
                get
                {
                    return _hira;
                }
                set
                {
                    _hira = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(Hira)));
                }
            }
        }

        public string WordName
        {
            get
            {
                return _source.Name;
            }
        }
        public string WordAuthor
        {
            get
            {
                return _source.Author;
            }
        }
        public string WordLanguage
        {
            get
            {
                return _source.Language;
            }
        }

        public Words()
        {
        }
        public void Init(WordSource source)
        {
            _source = source;
        }
        public async Task<Words.Word> NextWord()
        {
            return await _source.NextWord();
        }
        public void Clear()
        {
            if (_source != null)
                _source.Clear();
        }

    }
}
