/*
 * Menu item model for picking a word list. InitWord loads each word file listed by the local word
 * source and wraps it in a WordDisplay for the selector. It then picks the entry named in the
 * config, falling back to the default word and then to the first entry. The view code adds and
 * deletes files, calls InitWord again, and brackets the work with the Ref callback.
 */
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.word;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemWord : MenuItemBase
    {
        public class WordDisplay : Selector.Item
        {
            public string Description
            {
                get
                {
                    // Returns empty text only when Memo, Author and Language are all exactly "".
                    // Their null defaults do not count here, so the text is built instead, with
                    // the null fields skipped.
                    if (Memo == "" && Author == "" && Language == "") return "";
                    // The text starts with the current-rule resource and the name. Each non-empty
                    // field is then added after its format resource, ending in a newline.
                    string rtn = ResourceManager.Instance.GetString("RuleCurrent") + System.Environment.NewLine
                        + Name + System.Environment.NewLine;
                    if (Memo != null && Memo != "")
                    {
                        rtn += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                        rtn += Memo + System.Environment.NewLine;
                    }
                    if (Author != null && Author != "")
                    {
                        rtn += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                        rtn += Author + System.Environment.NewLine;
                    }
                    if (Language != null && Language != "")
                    {
                        rtn += ResourceManager.Instance.GetString("PluginDisplayFormat3");
                        rtn += Language + System.Environment.NewLine;
                    }
                    return rtn;
                }
                // Assignments are ignored; the getter computes the value from the other fields.
                set
                {
                }
            }
            public string FileName { get; set; } = null;
            public string Author { get; set; } = null;
            public string Language { get; set; } = null;
            public string Memo { get; set; } = null;
            public override string ToString()
            {
                // Gives the name wherever the entry is converted to text.
                return Name;
            }
        }
        public async Task InitWord()
        {
            List<string> filenames = new List<string>();
            List<int> indexMap = new List<int>();
            // Fills filenames and indexMap. Each index in indexMap points into filenames, and
            // entries load in indexMap's order.
            await WordSourceLocal.GetWordList(filenames, indexMap);
            Items.Clear();
            foreach (int index in indexMap)
            {
                // A file that fails with IOException, or whose word source comes back null, is
                // skipped, and the rest still load.
                try
                {
                    Common.IO.File file = await (await Common.IO.PathManager.GetWriteFolder()
                        .GetFolder(ResourceManager.Instance.GetString("FolderWord"), false))
                        .GetFile(filenames[index], false);
                    WordSource wordSource = await new WordSourceFactory().CreateWordSource(file, true);
                    if (wordSource == null) continue;
                    WordDisplay display = new WordDisplay()
                    {
                        Name = wordSource.Name,
                        FileName = filenames[index],
                        Author = wordSource.Author,
                        Language = wordSource.Language,
                        Memo = wordSource.Memo,
                    };
                    Items.Add(display);
                }
                catch (System.IO.IOException) { }
            }
            WordDisplay selected = null;
            var items = Items.Cast<WordDisplay>().Where(x => x.FileName == game.WeatherTypingConfig.Instance.WordName);
            // Selection order: the entry matching the configured word name, or if none, the
            // default word. Exactly one match is used; otherwise the first item is taken, and with
            // no items at all an exception is thrown.
            if (items.Count() == 0)
            {
                items = Items.Cast<WordDisplay>().Where(x => x.FileName == game.WeatherTypingConfig.Instance.DefaultWord);
            }
            if (items.Count() == 1)
            {
                selected = items.First();
            }
            else if (Items.Count() > 0)
            {
                selected = Items.First() as WordDisplay;
            }
            else
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorNoWord"));
            }
            // The chosen entry is moved to the front before being selected. With items [a, b, c]
            // and c configured, the list becomes [c, a, b].
            Items.Move(Items.IndexOf(selected), 0);
            Selected = selected;
        }
        public System.Collections.ObjectModel.ObservableCollection<Selector.Item> Items { get; set; }
            = new System.Collections.ObjectModel.ObservableCollection<Selector.Item>();
        public delegate void RefHandler(bool start);
        /// <summary>
        /// The view code calls this with true before an add and with false after it, including when
        /// the add fails.
        /// </summary>
        public RefHandler Ref { get; set; }
        WordDisplay _selected;
        public WordDisplay Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                CallPropertyChanged("Selected");
            }
        }
        public EventHandler SelectionChanged { get; set; }
        public string ErrorID { get { return ID + "_Error"; } }
        public HelpHandler HelpClicked { get; set; }
    }
}
