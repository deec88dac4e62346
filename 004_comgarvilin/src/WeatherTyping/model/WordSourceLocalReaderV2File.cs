/*
 * Builds a WordSourceLocal from an already parsed XML root. It reads the metadata elements first,
 * then one word list per Part element in document order, then checks the signature.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using com.garvilin.Common.Security;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.model
{
    public class WordSourceLocalReaderV2File : IWordSourceReader
    {
        private static readonly int xml_version = 2;
        private XElement _root;

        public WordSourceLocalReaderV2File(XElement root)
        {
            _root = root;
        }

        public WordSource Read(bool onlyMeta)
        {
            var ws = new WordSourceLocal();
            string signature = "";
            // A missing Version attribute makes the int conversion throw. Versions above 2 raise
            // an IOException, which WordSourceFactory passes through, so ErrorWordNew reaches the
            // caller.
            if ((int)_root.Attribute("Version") > xml_version)
                throw new IOException(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorWordNew"));
            ws.Name = (string)_root.Element("Name") ?? "";
            ws.Author = (string)_root.Element("Author") ?? "";
            ws.Language = (string)_root.Element("Language") ?? "";
            ws.Memo = (string)_root.Element("Memo") ?? "";
            signature = (string)_root.Element("Signature") ?? "";
            // Returning here skips the signature check, so metadata-only loads are never verified.
            if (onlyMeta == true)
                return ws;

            foreach (var parts in _root.Elements("Part").Select(parts => parts.Elements("Word").Select(word => new Words.Word()
            {
                Kanji = (string)word.Element("Display") ?? "",
                Hira = (string)word.Element("Characters") ?? "",
            })))
            {
                var d = new System.Collections.ObjectModel.ObservableCollection<Common.UI.ISmartListItem>();
                ws.Words.Add(d);
                foreach (var word in parts)
                    d.Add(word);
            }

            // 署名の検査
            Signature key = KnownSignature.GetPublicKey(ws.Author);
            // Only authors with a known public key are verified, and for other authors the
            // signature is ignored. A mismatch throws a bare Exception, which the factory turns
            // into ErrorWordCorrupt.
            if (key != null)
            {
                if (!ws.Check(key, signature))
                    throw new Exception();
            }
            return ws;
        }
    }
}
