/*
 * Saves a WordSourceLocal in the XML format that WordSourceLocalReaderV2File reads. The file holds
 * a Version 2 attribute, the four metadata elements, a signature and one Part per word list.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Security;
using com.garvilin.Common.Log;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model
{
    public class WordSourceLocalWriterV2File : IWordSourceWriter
    {
        private File _file;
        public WordSourceLocalWriterV2File(File file)
        {
            _file = file;
        }
        private const int xml_version = 2;
        public void Write(WordSource wordSource, Signature key)
        {
            WordSourceLocal ws = wordSource as WordSourceLocal;

            // 語集ファイルの書き出し
            try
            {
                using (Stream st = _file.GetOutputStream())
                {
                    // Words inside each Part are written sorted by Hira, while the parts keep
                    // their in-memory order. Display holds Kanji and Characters holds Hira,
                    // matching the reader's element names.
                    var parts = ws.Words.Select(part => new XElement("Part", part.OrderBy(word => ((Words.Word)word).Hira).Select(word => new XElement(
                                            "Word",
                                            new XElement("Display", ((Words.Word)word).Kanji), new XElement("Characters", ((Words.Word)word).Hira)))));
                    XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
                    // Signature holds ws.Sign(key), computed from the object's GetBinary bytes
                    // while the document is being built.
                    doc.Add(new XElement("Words",
                            new XAttribute("Version", (int)xml_version),
                            new XElement("Name", ws.Name),
                            new XElement("Author", ws.Author),
                            new XElement("Language", ws.Language),
                            new XElement("Memo", ws.Memo),
                            new XElement("Signature", ws.Sign(key)),
                            parts));
                    doc.Save(st);
                }
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.Error);
                // Only IOException is caught, logged and rethrown; other exceptions pass up
                // unlogged.
                throw ex;
            }
        }
    }
}
