/*
 * Saves a WordSourceLocal as a version-2 XML document, using the element names the version-2
 * reader parses. The Words root carries a Version attribute and the metadata elements. It also
 * holds a Signature produced by the source's Sign with the given key, and one Part element per
 * part with its Word entries.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Security;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ローカルファイルライターV2
    /// </summary>
    public class WordSourceLocalWriterV2File : IWordSourceWriter {
        #region コンストラクター

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="file">保存先</param>
        public WordSourceLocalWriterV2File(File file) {
            _file = file;
        }
        #endregion

        #region publicメソッド

        /// <summary>
        /// 保存処理
        /// </summary>
        /// <param name="wordSource">単語ソース</param>
        /// <param name="key">署名用キー</param>
        /// <returns></returns>
        public async Task Write(WordSource wordSource, Signature key) {
            WordSourceLocal source = wordSource as WordSourceLocal;

            try {
                using (System.IO.Stream stream = await _file.GetOutputStream(false)) {
                    // Part order is kept, but words inside each part are sorted by reading; for
                    // example, ねこ and いぬ are written as いぬ, ねこ. The query is lazy and runs when
                    // the XElement tree is built.
                    var parts = source.Words.Select(part => {
                        return new XElement("Part",
                            part.OrderBy(word => (word as Words.Word).Hira).Select(word => {
                                return new XElement("Word",
                                    new XElement("Display", (word as Words.Word).Kanji),
                                    new XElement("Characters", (word as Words.Word).Hira)
                                );
                            })
                        );
                    });

                    //ファイルを作成する
                    XDocument xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
                    // Display and Characters hold the same fields the reader maps back to Kanji
                    // and Hira.
                    xml.Add(new XElement("Words",
                        new XAttribute("Version", xml_version),
                                new XElement("Name", source.Name),
                                new XElement("Author", source.Author),
                                new XElement("Language", source.Language),
                                new XElement("Memo", source.Memo),
                                new XElement("Signature", source.Sign(key)),
                            parts
                        )
                    );
                    xml.Save(stream);
                }
            } catch (System.IO.IOException e) {
                // I/O failures are logged and rethrown; other exceptions propagate unlogged.
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                throw e;
            }
        }
        #endregion

        #region 内部フィールド

        /// <summary>
        /// 保存先情報
        /// </summary>
        private File _file;
        #endregion

        #region 定数

        /// <summary>
        /// xmlのバージョン
        /// </summary>
        static readonly int xml_version = 2;
        #endregion
    }
}
