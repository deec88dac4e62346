/*
 * Builds a WordSourceNN from an XML word file whose metadata the factory has already parsed.
 * Metadata is copied and normalised first, and a metadata-only read stops there before the null
 * root is touched. A full read takes the trained model string from the NN element and runs the
 * source's Check.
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
    /// ニューラルネットワーク単語ソースリーダ
    /// </summary>
    public class WordSourceNNReader : IWordSourceReader {
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="onlyMeta">管理情報のみの読み込みかどうか</param>
        public async Task<WordSource> Read(bool onlyMeta, WordSource oldWordSource) {
            //必要な情報だけにする
            WordSourceNN wordSource = oldWordSource as WordSourceNN;
            // An existing WordSourceNN is refilled in place; otherwise a new one is made.
            if (wordSource == null) {
                wordSource = new WordSourceNN();
            }

            // Versions above 2 are refused as newer than this reader.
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
                return await Task.FromResult(wordSource);
            }

            //文書読み込み 単語ソース固有部分

            wordSource.Parameter = (string)_root.Element("NN");

            //ファイルのチェック
            if (!wordSource.Check()) {
                    // Check runs after Parameter is set. A missing NN element leaves Parameter
                    // null, since casting a null XElement to string yields null.
                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), wordSource.Name));
            }

            return wordSource;
        }

        #region コンストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="root"></param>
        public WordSourceNNReader(WordSource.Info info, XElement root) {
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
