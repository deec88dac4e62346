/*
 * Builds a WordSourceNetwork from an XML word file whose metadata the factory has already parsed.
 * Metadata is copied first, and a metadata-only read returns before the null root is used. A full
 * read takes the address from the URL element and runs the source's Check. No words are fetched
 * here; the download waits until the source is asked for a word.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ネットワーク単語ソースリーダV2
    /// </summary>
    public class WordSourceNetworkReader : IWordSourceReader {
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="onlyMeta">管理情報のみの読み込みかどうか</param>
        public Task<WordSource> Read(bool onlyMeta, WordSource oldWordSource) {
            //必要な情報だけにする
            WordSourceNetwork wordSource = oldWordSource as WordSourceNetwork;
            // An existing WordSourceNetwork is refilled in place; otherwise a new one is made.
            if (wordSource == null) {
                wordSource = new WordSourceNetwork();
            }

            // Read is not async, so this exception and the Check failure are thrown directly from
            // the call instead of through the returned task.
            if (_info.Version > xml_version) {
                throw new IOException(ResourceManager.Instance.GetString("ErrorWordNew"));
            }

            // Missing metadata values become empty strings.
            wordSource.Name = _info.Name ?? "";
            wordSource.Author = _info.Author ?? "";
            wordSource.Language = _info.Language ?? "";
            wordSource.Memo = _info.Memo ?? "";
            wordSource.Signature = _info.Signature ?? "";

            // Full language names map to culture codes; other values stay as written.
            if (wordSource.Language == "日本語") {
                wordSource.Language = "ja-JP";
            } else if (wordSource.Language == "English") {
                wordSource.Language = "en-US";
            }

            if (onlyMeta) {
                //管理情報のみはここで終了
                return Task.FromResult<WordSource>(wordSource);
            }

            //文書読み込み 単語ソース固有部分
            wordSource.URL = (string)_root.Element("URL");

            //ファイルのチェック
            if (!wordSource.Check()) {
                    // Check runs after URL is set; a missing URL element leaves it null.
                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), wordSource.Name));
            }

            return Task.FromResult((WordSource)wordSource);
        }

        #region コンストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="root"></param>
        public WordSourceNetworkReader(WordSource.Info info, XElement root) {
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
