/*
 * Reads the old plain-text word file format into a WordSourceLocal. Metadata comes from outside
 * the file: the name from the file name, and the language from the application's language setting.
 * A metadata-only read therefore never opens the file. A full read samples the first 100 bytes to
 * detect the text encoding, then reopens the file and reads display/reading line pairs, grouping
 * them into parts.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using static com.garvilin.WeatherTyping.model.word.Words;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ローカル単語ソースリーダV1
    /// </summary>
    public class WordSourceLocalReaderV1File : IWordSourceReader {
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="onlyMeta">管理情報のみの読み込みかどうか</param>
        public async Task<WordSource> Read(bool onlyMeta, WordSource oldWordSource) {
            //必要な情報だけにする
            WordSourceLocal wordSource = oldWordSource as WordSourceLocal;
            // An existing WordSourceLocal is refilled in place; any other or missing source gets a
            // new object.
            if (wordSource == null) {
                wordSource = new WordSourceLocal();
            }

            try {
                // Example: words\animals.txt becomes the name animals.
                wordSource.Name = System.IO.Path.GetFileNameWithoutExtension(_file.PathName);
                // Old words are dropped even for a metadata-only read.
                wordSource.Words = new ObservableCollection<ObservableCollection<ISmartListItem>>();
                // When the setting matches neither resource string, Language keeps whatever value
                // the object already had.
                if (WeatherTypingConfig.Instance.Language == ResourceManager.Instance.GetString("PreferenceLanguageJapanese")) {
                    wordSource.Language = "ja-JP";
                } else if (WeatherTypingConfig.Instance.Language == ResourceManager.Instance.GetString("PreferenceLanguageEnglish")) {
                    wordSource.Language = "en-US";
                }

                if (onlyMeta) {
                    //管理情報のみはここで終了
                    return wordSource;
                }

                byte[] buffer = new byte[100];
                string line;
                int read = 0;
                using (Stream stream = await _file.GetInputStream()) {
                    // Only this sample is used for detection. read may be below 100 for a short
                    // file and is passed on, so unread bytes are ignored.
                    read = stream.Read(buffer, 0, buffer.Length);
                }

                Encoding encoding = EncodeDetector.Detect(buffer, read);
                if (encoding == null) {
                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCorrupt"), _file.PathName, "0"));
                }

                //行単位で単語を読み込む
                int part = 0;

                // Opened again because the sampling stream is already disposed, so this read
                // starts at the beginning of the file.
                using (Stream stream = await _file.GetInputStream()) {
                    using (StreamReader sr = new StreamReader(stream, encoding)) {
                        int lines = 0;
                        // Words come in line pairs: a display line, then a reading line; a run of
                        // blank lines between pairs starts one new part.
                        while ((line = sr.ReadLine()) != null) {
                            // Counts every line read, blank ones included, so corruption messages
                            // can give a line number.
                            lines++;

                            //空行でパートが変わる
                            if (line.Equals(string.Empty)) {
                                // part advances only once the current part holds a word, so blank
                                // lines in a row or at the start never skip a part index.
                                if (wordSource.Words.Count > part) {
                                    part++;
                                }
                                continue;
                            }

                            Word word = new Word();
                            word.Language = wordSource.Language;

                            word.Kanji = line;
                            line = sr.ReadLine();
                            // A display line with nothing after it at end of file means an odd
                            // number of lines. It is reported at that line's number.
                            if (line == null) {
                                //ファイル異常
                                throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCorrupt"), _file.PathName, lines));
                            }
                            lines++;
                            // Words stored so far are kept; the unpaired display line is
                            // discarded.
                            if (line.Equals(string.Empty)) {
                                //パートの途中で空行が入っていたら、ファイルの最後には空行がある可能性があるので、読み込みを終了する
                                break;
                            }

                            word.Hira = line;

                            //新しいパートの場合はリスト追加
                            if (wordSource.Words.Count <= part) {
                                wordSource.Words.Add(new ObservableCollection<ISmartListItem>());
                            }

                            wordSource.Words[part].Add(word);
                        }
                    }
                }

                return wordSource;
            } catch (IOException e) {
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                // Only I/O errors are logged here; other exceptions pass through unlogged.
                throw e;
            }
        }
        #region コンストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="file"></param>
        public WordSourceLocalReaderV1File(File file) {
            _file = file;
        }
        #endregion

        #region 内部フィールド

        /// <summary>
        /// ファイルのパス
        /// </summary>
        private File _file;
        #endregion
    }
}
