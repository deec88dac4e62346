/*
 * Keeps the shared static Words collection in step with the word files in the write folder, and
 * turns a single file into a word source. Init lists the files through WordSourceLocal.GetWordList
 * and adds a local source for each file whose path is not yet in Words. It then removes the
 * sources whose path no longer matches any listed file. CreateWordSource reads the first four
 * bytes to choose a reader: an XML file's Content value selects a network, neural-network or
 * part-based reader, and anything else is read as the old text format. The factory then stamps the
 * path and update time on whatever the reader returns.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;


namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// 単語ソースファクトリ
    /// </summary>
    public class WordSourceFactory {
        #region プロパティ

        /// <summary>
        /// 単語ソース
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<WordSource> Words { get; set; }
        #endregion

        #region コンストラクター・デストラクター

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static WordSourceFactory() {
            // Created once in the static constructor, so Init can read Words before any file has
            // been loaded.
            Words = new System.Collections.ObjectModel.ObservableCollection<WordSource>();
        }
        #endregion

        #region publicメソッド

        /// <summary>
        /// 単語ファイル一覧取得
        /// </summary>
        /// <returns></returns>
        public static async Task Init() {
            List<string> filenames = new List<string>();
            List<int> indexMap = new List<int>();

            // filenames receives names relative to the word folder in listing order. indexMap
            // receives indexes into filenames in sorted order, so walking indexMap visits the
            // files sorted.
            await WordSourceLocal.GetWordList(filenames, indexMap);

            // Snapshot of the paths known before this pass. The removal loop below checks only
            // these, so sources added in this call are never removed by it.
            List<string> tmp = new List<string>();
            foreach (WordSource item in Words) {
                tmp.Add(item.Path);
            }

            WordSourceFactory factory = new WordSourceFactory();

            foreach (int index in indexMap) {
                File file = await (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderWord"))).GetFile(filenames[index]);

                // The path match ignores case, so a file already present under different
                // capitalisation is not added a second time.
                if (tmp.Where(x => string.Compare(x, file.PathName, true) == 0).Count() == 0) {
                    //このリストにない単語ファイルは単語ソースを生成して一覧に追加する
                    if (await factory.CreateWordSource(file, true) as WordSourceLocal != null) {
                        Words.Add(await factory.CreateWordSource(file, true) as WordSourceLocal);
                    }
                }
            }

            foreach (string name in tmp) {
                // Rebuilds the full path of each listed file from the write folder, the word
                // folder and the relative name, then compares it without case against the known
                // path.
                if (filenames.Where(x => string.Compare(System.IO.Path.Combine(PathManager.GetWriteFolder().PathName, ResourceManager.Instance.GetString("FolderWord"), x), name, true) == 0).Count() == 0) {
                    //単語一覧に追加されているが、ファイルリストには無い単語ソースは削除する
                    WordSource wordsource = Words.Where(x => x.Path == name).First();
                    Words.Remove(wordsource);
                }
            }
        }

        /// <summary>
        /// 単語ソース生成
        /// </summary>
        /// <param name="path">単語ファイルのファイル名</param>
        /// <param name="onlyMeta">管理情報のみかどうか</param>
        /// <returns>生成された単語ソース</returns>
        public async Task<WordSource> CreateWordSource(File path, bool onlyMeta, WordSource oldWordSource = null) {
            try {
                IWordSourceReader reader = null;

                //先頭部分を読み出して追加情報があるかどうか確認
                byte[] header = new byte[4];
                // Read may return fewer than four bytes for a very short file. The rest of header
                // then stays zero, no match occurs, and the file goes to the old-format reader.
                using (Stream stream = await path.GetInputStream()) {
                    stream.Read(header, 0, 4);
                    if (header.SequenceEqual(new byte[] { 0xef, 0xbb, 0xbf, 0x3c })) {
                        //UTF-8 BOM＋XML文字列あり
                        stream.Seek(0, SeekOrigin.Begin);
                        // Rewinds because the four header bytes were already consumed. The
                        // metadata parser is given Words as the root element name.
                        WordSource.Info  info  = WordSource.ReadWordSourceInfo("Words", stream);
                        System.Xml.Linq.XElement root = null;
                        if (!onlyMeta) {
                            //Rootも読み込む
                            stream.Seek(0, SeekOrigin.Begin);
                            // The full tree is parsed only for a complete load. In metadata-only
                            // mode root stays null, and each XML reader returns before touching
                            // it.
                            root = System.Xml.Linq.XElement.Load(stream);
                        }

                        // Content picks the reader: URL, NN or Part. Any other value only logs an
                        // error and leaves reader null.
                        if (info.Content == "URL") {
                            reader = new WordSourceNetworkReader(info, root);
                        } else if (info.Content == "NN") {
                            reader = new WordSourceNNReader(info, root);
                        } else if (info.Content == "Part") {
                            reader = new WordSourceLocalReaderV2File(info, root);
                        } else {
                            //ファイルエラー
                            LogWriter.Instance.Out("Word source not found", LogWriter.LogLevel.ERROR);
                        }
                    } else {
                        //旧形式
                        reader = new WordSourceLocalReaderV1File(path);
                    }
                }

                // An unrecognised XML type ends here with null instead of an exception, which Init
                // treats as a file to skip.
                if (reader == null) {
                    //ファイルのタイプが対応していない
                    return null;
                }

                // Passing oldWordSource lets the reader refill an existing object instead of
                // creating a new one.
                WordSource word = await reader.Read(onlyMeta, oldWordSource);

                // Path and update time come from the file for every reader type, after the reader
                // has set the rest.
                word.Path = path.PathName;
                word.Update = await path.UpdateTime();

                return word;
            } catch (IOException e) {
                // Errors are logged here and rethrown, so callers still see the failure.
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                throw e;
            } catch (Exception e) {
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                throw e;
            }
        }
        #endregion
    }
}
