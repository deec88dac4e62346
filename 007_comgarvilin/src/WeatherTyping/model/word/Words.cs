/*
 * Wraps a WordSource and keeps one NextWord request running ahead, so the next word is already
 * being fetched while the current one is in use. Init must be called before NextWord, and again
 * after Clear. WordSelector compares words by Kanji and Hira, and Word is a bindable list item
 * that raises PropertyChanged on each text change.
 */
#nullable enable
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model.word
{
    public class Words
    {
        private WordSource? _source;
        private Task<Word>? _cache = null;

        public string? WordName => _source?.Name;
        public string? WordAuthor => _source?.Author;
        public string? WordLanguage => _source?.Language;
        
        public void Init(WordSource source)
        {
            _source = source;
            _cache = _source!.NextWord();
        }

        /// <summary>
        /// Awaits the prefetched word, then starts the next fetch at once before returning, so each
        /// call leaves exactly one request pending.
        /// </summary>
        public async Task<Word> NextWord()
        {
            var word = await _cache!;
            _cache = _source!.NextWord();
            return word;
        }

        public void Clear()
        {
            if (_source != null) _source.Clear();
            // With the cache gone, NextWord has no task to await until Init runs again.
            _cache = null;
        }
        
        public class WordSelector : IEqualityComparer<Word>
        {
            public bool Equals(Word? x, Word? y)
            {
                return (x!.Kanji==y!.Kanji) && (x.Hira==y.Hira);
            }

            public int GetHashCode(Word obj)
            {
                // Equals is case-sensitive while the hash lowercases both strings, so words
                // differing only in case share a hash but still count as different.
                return obj.Kanji.ToLower().GetHashCode() + obj.Hira.ToLower().GetHashCode();
            }
        }

        public class Word : ISmartListItem, INotifyPropertyChanged
        {
            private string? _language;
            private string _kanji = "";
            public int Rank { get; set; }

            public event PropertyChangedEventHandler? PropertyChanged;

            public string? Language
            {
                get => _language;
                set
                {
                    _language = value!;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Language"));
                }
            }

            public string Kanji
            {
                get => _kanji;
                set
                {
                    _kanji = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Kanji"));
                }
            }

            public string _hira = "";

            public string Hira
            {
                get => _hira!;
                set
                {
                    _hira = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hira"));
                }
            }

        }
    }
}
