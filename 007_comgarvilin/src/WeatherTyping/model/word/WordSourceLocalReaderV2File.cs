/*
 * Builds a WordSourceLocal from a version-2 XML word file whose metadata the factory has already
 * parsed. Metadata is copied first, and a metadata-only read stops there, which matters because
 * root is null in that mode. A full read turns each Part element into one list of Word items. It
 * then runs the source's own Check before returning.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using static com.garvilin.WeatherTyping.model.word.Words;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ローカル単語ソースリーダV2
    /// </summary>
    public class WordSourceLocalReaderV2File : IWordSourceReader {
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="onlyMeta">管理情報のみの読み込みかどうか</param>
        public async Task<WordSource> Read(bool onlyMeta, WordSource oldWordSource) {
            //必要な情報だけにする
            WordSourceLocal wordSource = oldWordSource as WordSourceLocal;
            if (wordSource == null) {
                wordSource = new WordSourceLocal();
            }

            // Files newer than version 2 are refused; version 2 and below are read.
            if (_info.Version > xml_version) {
                throw new IOException(ResourceManager.Instance.GetString("ErrorWordNew"));
            }

            // Missing metadata values become empty strings, never null.
            wordSource.Name = _info.Name ?? "";
            wordSource.Author = _info.Author ?? "";
            wordSource.Language = _info.Language ?? "";
            wordSource.Memo = _info.Memo ?? "";
            wordSource.Signature = _info.Signature ?? "";
            wordSource.Words = new ObservableCollection<ObservableCollection<ISmartListItem>>();

            // Language names written out in full are mapped to culture codes; any other value is
            // kept as written.
            if (wordSource.Language == "日本語") {
                wordSource.Language = "ja-JP";
            } else if (wordSource.Language == "English") {
                wordSource.Language = "en-US";
            }

            if (onlyMeta) {
                //管理情報のみはここで終了
                return await Task.FromResult(wordSource);
            }

            //文書読み込み 単語ソース固有部分
            IEnumerable<IEnumerable<Word>> wordParts = _root.Elements("Part").Select(parts => parts.Elements("Word").Select(word => {
                // Runs lazily as the loop below enumerates. A missing Display or Characters child
                // casts to null and becomes an empty string.
                Word tmp = new Word();
                tmp.Language = wordSource.Language;
                tmp.Kanji = (string)word.Element("Display") ?? "";
                tmp.Hira = (string)word.Element("Characters") ?? "";
                return tmp;
            })
            );

            //単語ソースに登録
            foreach (IEnumerable<Word> part in wordParts) {
                // Each Part element adds a list even when it holds no Word elements, so empty
                // parts can exist here, unlike in the text format.
                ObservableCollection<ISmartListItem> list = new ObservableCollection<ISmartListItem>();
                wordSource.Words.Add(list);

                foreach (Word word in part) {
                    list.Add(word);
                }
            }

            //ファイルのチェック
            if (!wordSource.Check()) {
                    // Check runs only after all words are loaded, and a failure reports the source
                    // name.
                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), wordSource.Name));
            }

            return await Task.FromResult(wordSource);
        }
        #region コンストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="root"></param>
        public WordSourceLocalReaderV2File(WordSource.Info info, XElement root) {
            _info = info;
            _root = root;
        }
        #endregion

        #region 内部フィールド

        /// <summary>
        /// ルート
        /// </summary>
        private XElement _root;

        /// <summary>
        /// 管理情報
        /// </summary>
        private WordSource.Info _info;
        #endregion

        #region 定数

        /// <summary>
        /// xmlのバージョン
        /// </summary>
        static readonly int xml_version = 2;
        #endregion
    }
}
