/*
 * In-memory word book held as a list of parts, each an observable list of Word items. NextWord
 * builds one entry by picking a random word from every non-empty part and concatenating them in
 * part order. GetBinary serializes Name, Author and all words into the bytes that WordSource
 * signs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using com.garvilin.Common.UI;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using System.IO;
using System.Linq;
using com.garvilin.Common;
using System.Threading.Tasks;
using com.garvilin.Common.Log;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model
{
    public class WordSourceLocal : WordSource
    {
        public ObservableCollection<ObservableCollection<ISmartListItem>> Words
        {
            get;
            set;
        }
        public WordSourceLocal()
        {
            Words = new ObservableCollection<ObservableCollection<ISmartListItem>>();
        }

        public static void GetWordList(List<string> filenames, List<int> indexMap)
        {
            string base_path = PathManager.GetWritePath();
            File[] fs = new Folder(Path.Combine(base_path, ResourceManager.Instance.GetString(CommonWT.ResourceModule,"FolderWord"))).ListFiles();
            var sortIndex = new List<int>();
            // FolderSort receives the file names in ListFiles order and fills indexMap; filenames
            // below are added in that same unsorted order.
            new FolderSort('\\', true, false).Sort(fs.Select(x => x.Name).ToList(), indexMap, sortIndex);

            // 親フォルダを削除。パスが指定されたフルパスでくるので、自アプリのフォルダを除去すればよい。
            foreach (var f in fs)
            {
                // Segments up to and including index pathCount are dropped. Example: for base
                // C:\a\b with no trailing separator, pathCount is 3, so C:\a\b\W\x\y.txt becomes
                // x\y.txt.
                int pathCount = base_path.Split(Path.DirectorySeparatorChar).Count();
                var fn = Path.Combine(f.Name.Split(Path.DirectorySeparatorChar).Where((x, index) => { return (index > pathCount); }).ToArray());
                filenames.Add(fn);
            }
        }

        public override void Clear()
        {
            Words.Clear();
        }

        public override Task<Words.Word> NextWord()
        {
            Words.Word word = new Words.Word();

            foreach (ObservableCollection<ISmartListItem> wl in Words)
            {
                if (wl == null || wl.Count == 0)
                    continue;
                ulong r = 0;
                var ret = CommonNative.Instance.Functions.random(ref r);
                // A nonzero status from the native random call aborts the whole word with
                // ErrorMakeWord, after the code is logged in hex.
                if (ret != 0L)
                {
                    LogWriter.Instance.Out("WordSourceLocal: rand error[" + ret.ToString("x") + "]", LogWriter.LogLevel.Error);
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorMakeWord"));
                }
                // Example: with parts of 3 and 5 words and random values 7 and 12, the indices are
                // 1 and 2, so the result is part0[1] followed by part1[2]. If every part is empty,
                // the Word keeps its empty strings.
                int index = (int)(r % (ulong)wl.Count);
                word.Hira = word.Hira + ((Words.Word)wl[index]).Hira;
                word.Kanji = word.Kanji + ((Words.Word)wl[index]).Kanji;
            }
            return Task.FromResult(word);
        }

        public int GetParts()
        {
            return Words.Count;
        }
        public int GetPartWords(int part)
        {
            return Words[part].Count;
        }
        /// <summary>
        /// Language and Memo are left out, so changing them does not change these bytes. Example:
        /// Name A, Author B and one word x/y give the UTF-8 bytes of "A B x y ".
        /// </summary>
        public override byte[] GetBinary()
        {
            StringBuilder sb = new StringBuilder();

            // meta data
            sb.Append(Name + " ");
            sb.Append(Author + " ");

            foreach (var part in Words)
            {
                foreach (var word in part)
                {
                    var w = word as Words.Word;
                    sb.Append(w._kanji + " ");
                    sb.Append(w._hira + " ");
                }
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
