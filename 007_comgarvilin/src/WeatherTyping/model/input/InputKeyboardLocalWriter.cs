/*
 * Writes a local keyboard definition as an XML file through an output stream taken from the stored
 * File object. Write reads the keyboard's metadata and key rows, signs it with the given key,
 * builds the whole document in memory, and then saves it to the stream in one step. An IOException
 * during this is logged and rethrown as a general Exception with a localized message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// ローカルにInputKeyboard情報(XML形式)を書き出すクラス。
    /// </summary>
    public class InputKeyboardLocalWriter : IInputKeyboardWriter
    {
        /// <summary>
        /// XML形式のバージョン情報
        /// </summary>
        private static readonly int xml_version = 1;

        /// <summary>
        /// XMLを書き出すFileオブジェクト
        /// </summary>
        private com.garvilin.Common.IO.File _file = null;

        /// <summary>
        /// InputKeyboardLocalWriterのコンストラクタ
        /// </summary>
        /// <param name="file">Fileオブジェクト</param>
        public InputKeyboardLocalWriter(com.garvilin.Common.IO.File file)
        {
            // Each call to Write opens a new output stream from this object.
            _file = file;
        }

        /// <summary>
        /// InputKeyboardのローカルXMLを作成するメソッド
        /// </summary>
        public async Task Write(InputKeyboardImpl inputKeyboard, Signature key)
        {
            // The metadata and key rows below are read from this cast, so Write expects an
            // InputKeyboardLocal.
            InputKeyboardLocal inputKeyboardLocal = inputKeyboard as InputKeyboardLocal;

            FileHash fileHash = new FileHash();

            try
            {
                // The stream is disposed when the using block ends, after doc.Save, so it closes
                // only once the document is fully written.
                using (Stream stream = await _file.GetOutputStream(false))
                {
                    XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
                    // Key tops with the NoDefine code are left out, so a KeyLine element can end
                    // up empty. Each size is floored to one decimal place, for example 1.27
                    // becomes 12.7, then 12, then "1.2", and -0.25 becomes -3 and then "-0.3".
                    // string.Format uses the current culture's decimal separator.
                    doc.Add(new XElement(
                        "InputKeyboard",
                            new XAttribute("Version", xml_version),
                            new XElement("Version", inputKeyboardLocal.Version),
                            new XElement("Name", inputKeyboardLocal.Name),
                            new XElement("Author", inputKeyboardLocal.Author),
                            new XElement("Memo", inputKeyboardLocal.Memo),
                            new XElement("Signature", inputKeyboardLocal.Sign(key)),
                            new XElement("KeyBoard",
                            // キーボードのキー定義の記入
                            from line in inputKeyboardLocal.KeyLines
                            select new XElement("KeyLine",
                                from keyTop in line.KeyTops
                                    // 有効なキーコード以外は無効
                                where keyTop.KeyCode != InputKeyCode.NoDefine
                                select new XElement("KeyTop",
                                    new XElement("KeyCode", keyTop.KeyCode),
                                // 余白は0.1単位で切り捨てた値をセット
                                new XElement("Margin", string.Format("{0:0.0}", (Math.Floor(keyTop.Margin * 10) / 10))),
                                // 横幅は0.1単位で切り捨てた値をセット
                                new XElement("Width", string.Format("{0:0.0}", (Math.Floor(keyTop.Width * 10) / 10))),
                                // 高さは0.1単位で切り捨てた値をセット
                                new XElement("Height", string.Format("{0:0.0}", (Math.Floor(keyTop.Height * 10) / 10))),
                                new XElement("IsHome", keyTop.IsHome)
                                )
                            )
                        )
                    ));

                    doc.Save(stream);
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught here, and any other exception passes through
                // unchanged.
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERR);
                // The new Exception carries only the formatted text, with the keyboard name and
                // the original message.
                throw new Exception(
                    string.Format(
                        ResourceManager.Instance.GetString("ErrorPluginLoad"),
                        inputKeyboard.Name,
                        e.Message
                    )
                );

            }
        }
    }
}
