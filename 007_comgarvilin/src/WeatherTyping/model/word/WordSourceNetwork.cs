/*
 * Serves words fetched over HTTP from the address in URL. The list is downloaded, parsed from XML
 * and cached. NextWord then hands out the cached words one by one, in response order, through an
 * enumerator, and downloads a fresh list once it is exhausted. Clear and LoadWord reset both the
 * list and the enumerator, so the next call starts from a new download.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using static com.garvilin.WeatherTyping.model.word.Words;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ネットワーク単語ソース
    /// </summary>
    public class WordSourceNetwork : WordSource {
        /// <summary>
        /// URI
        /// </summary>
        public string URL { get; set;}

        /// <summary>
        /// 単語
        /// </summary>
        private List<Word> Words { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WordSourceNetwork() {
            Words = new List<Word>();
        }

        /// <summary>
        /// ランダムで単語取得
        /// </summary>
        /// <returns>単語</returns>
        public async override Task<Word> NextWord() {
            //次の単語がない場合は、再読み込み
            if (_current == null || !_current.MoveNext()) {
                // Example: with three words, calls one to three return them in order, and the
                // fourth downloads again and returns the new first word.
                await LoadWord();
                _current = Words.GetEnumerator();

                // An empty response yields no word and is reported as an error.
                if (!_current.MoveNext()) {
                    //単語の取得に失敗したらエラー
                    throw new Exception(ResourceManager.Instance.GetString("ErrorMakeWord"));
                }
            }

            return _current.Current;
        }

        /// <summary>
        /// 単語リスト解放
        /// </summary>
        public override void Clear() {
            Words.Clear();
            // The next NextWord reloads instead of stepping an enumerator of the cleared list.
            _current = null;
        }

        /// <summary>
        /// ファイル出力用データ取得
        /// </summary>
        /// <returns></returns>
        public override byte[] GetBinary() {
            StringBuilder buffer = new StringBuilder();
            buffer.Append(Name + " ");
            buffer.Append(Author + " ");
            buffer.Append(URL + " ");

            return Encoding.UTF8.GetBytes(buffer.ToString());
        }

        /// <summary>
        /// URLで指定された単語リストから単語を取得する
        /// </summary>
        private async Task LoadWord() {
            // Resetting first means a failed download leaves an empty list and no enumerator.
            Clear();

            try {
                //サーバから単語リスト取得
                HTTP http = WeatherTypingApplication.Instance.Http;
                // The HTTP object is shared through the application, so its state is reset before
                // this request is configured.
                http.Init();
                http.Accept = "application/xml";
                // Fails on transport errors and on any status other than 200.
                if (!await http.Execute(URL, "GET") || http.Code != (int)System.Net.HttpStatusCode.OK) {
                    //オンライン単語取得失敗
                    LogWriter.Instance.Out("WordSourceNetwork.LoadWord: " + http.Message, LogWriter.LogLevel.ERROR);
                    throw new Exception(http.Message);
                }

                //データ解析 共通部分
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(http.ResData))) {
                    // Element names in the response are lower-case word, display and characters,
                    // unlike in the local file format.
                    XElement root = XElement.Load(ms);

                    //データ解析 単語ソース固有部分
                    IEnumerable<Word> list = root.Elements("word").Select(e => new Word() {
                        Language = "ja-JP",
                        Kanji = (string)e.Element("display"),
                        Hira = (string)e.Element("characters"),
                    });

                    // AddRange runs the projection. Every word is tagged ja-JP regardless of the
                    // source's Language, and a missing child gives null text.
                    Words.AddRange(list);
                }
            } catch (Exception) {
                // Any failure, including the HTTP error above, is replaced by one generic message;
                // only the HTTP case was logged.
                throw new Exception(ResourceManager.Instance.GetString("ErrorMakeWord"));
            } 
        }

        #region 内部フィールド

        /// <summary>
        /// 次の単語を参照するイテレータ
        /// </summary>
        IEnumerator<Word> _current;
        #endregion
    }
}
