/*
 * Holds words as a list of parts, each part a list of Word items. It builds one typing word by
 * drawing a random entry from every non-empty part and joining them in part order. GetWordList
 * lists the .txt and .xml files in the word folder for the factory, giving relative names and a
 * sorted index order. GetBinary flattens the metadata and all words into one space-separated UTF-8
 * string.
 */
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using static com.garvilin.WeatherTyping.model.word.Words;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ローカル単語ソース
    /// </summary>
    public class WordSourceLocal : WordSource {
        #region プロパティ

        /// <summary>
        /// 単語
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<ISmartListItem>> Words {get; set;}
        #endregion

        #region コンストラクター・デストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WordSourceLocal() {
            Words = new System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<ISmartListItem>>();
        }
        #endregion

        #region publicメソッド

        /// <summary>
        /// ローカルの単語ファイル一覧を取得
        /// </summary>
        public static async Task GetWordList(List<string> filenames, List<int> indexMap) {
            Folder storage = PathManager.GetWriteFolder();
            Folder wordpath = await storage.GetFolder(ResourceManager.Instance.GetString("FolderWord"));

            File[] filesTxt = await wordpath.GetFiles("*.txt");
            File[] filesXml = await wordpath.GetFiles("*.xml");

            // Text files come before XML files, and filenames follows this order, not the sorted
            // one.
            IEnumerable<File> files = filesTxt.Concat(filesXml);

            List<int> indexMapFolder = new List<int>();
            // Only indexMap goes back to the caller; the folder index list is discarded.
            new FolderSort('\\', true, false).Sort(files.Select((x) => x.PathName).ToList(), indexMap, indexMapFolder);

            foreach (File file in files) {
                int pathCount = storage.PathName.Split(System.IO.Path.DirectorySeparatorChar).Count();
                // Drops the write folder's segments plus one more, the word folder itself, leaving
                // the path below it. Example: storage C:\Data has 2 segments;
                // C:\Data\Words\sub\a.txt splits into 5, and indexes above 2 keep sub and a.txt,
                // giving sub\a.txt. This holds only when the word folder sits directly under the
                // write folder as a single name.
                string wordsourceName = System.IO.Path.Combine(file.PathName.Split(System.IO.Path.DirectorySeparatorChar).Where((x, index) => index > pathCount).ToArray());
                filenames.Add(wordsourceName);
            }
        }

        /// <summary>
        /// 単語リスト解放
        /// </summary>
        public override void Clear() {
            Words.Clear();
        }

        /// <summary>
        /// ランダムで単語取得
        /// </summary>
        /// <returns>単語</returns>
        public override Task<Word> NextWord() {
            Word word = new Word();

            // Parts are visited in order, so the word reads part 0's pick, then part 1's, and so
            // on.
            foreach (System.Collections.ObjectModel.ObservableCollection<ISmartListItem> part in Words) {
                //パートが空だったら無視
                if (part.Count == 0) {
                    continue;
                }

                ulong random = 0;
                // A non-zero result from the native random call is treated as failure. The value
                // is then reduced modulo the part size; for example, random 10 with 3 words picks
                // index 1.
                long res = CommonNative.Instance.Functions.random(ref random);
                if (res != 0) {
                    LogWriter.Instance.Out("WordSourceLocal: rand error[" + res.ToString("x") + "]", LogWriter.LogLevel.ERROR);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorMakeWord"));
                }

                //単語取得
                int index = (int)(random % (ulong)part.Count);

                // If every part is empty the loop body never runs, and a Word with its default
                // fields is returned.
                word.Language = Language;
                // Display and reading texts are appended in step, so they stay aligned part by
                // part.
                word.Hira += ((Word)part[index]).Hira;
                word.Kanji += ((Word)part[index]).Kanji;
            }

            return Task.FromResult(word);
        }

        /// <summary>
        /// パート数取得
        /// </summary>
        /// <returns>パート数</returns>
        public int GetParts() {
            return Words.Count;
        }

        /// <summary>
        /// パートの単語数取得
        /// </summary>
        /// <returns>パートの単語数</returns>
        public int GetPartWords(int part) {
            // An index outside 0 to GetParts()-1 makes the collection indexer throw.
            return Words[part].Count;
        }

        /// <summary>
        /// ファイル出力用データ取得
        /// </summary>
        /// <returns></returns>
        public override byte[] GetBinary() {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();

            // Example: Name A, Author B and one word 犬/いぬ give "A B 犬 いぬ " with a trailing space.
            // The display text comes before the reading.
            buffer.Append(Name + " ");
            buffer.Append(Author + " ");

            foreach (System.Collections.ObjectModel.ObservableCollection<ISmartListItem> words in Words) {
                foreach (ISmartListItem w in words) {
                    Word word = w as Word;
                    buffer.Append(word.Kanji + " ");
                    buffer.Append(word.Hira + " ");
                }
            }

            return System.Text.Encoding.UTF8.GetBytes(buffer.ToString());
        }
        #endregion
    }
}
