/*
 * Opens a word-book file, decides its format from the first four bytes, and hands it to the
 * matching reader. Files starting with the exact four-byte prefix are parsed as XML and read by
 * WordSourceLocalReaderV2File, but a root with a URL element is rejected. Everything else goes to
 * WordSourceLocalReaderV1File, which reopens the file itself, so the probe stream is already
 * closed when Read runs. IOExceptions are logged and rethrown as they are, while any other failure
 * is logged and replaced by the ErrorWordCorrupt message with "0" appended.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using com.garvilin.WeatherTyping;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model
{
    public class WordSourceFactory
    {
        public WordSource CreateWordSource(string name, bool onlyMeta)
        {
            try
            {
                IWordSourceReader wsr = null;

                // byte ordering mark だけでは xml か word かどうか判断できないので。
                File file = new File(name);
                byte[] bom = new byte[4];
                using (Stream st = file.GetInputStream())
                {
                    // A file shorter than four bytes leaves trailing zeros in bom, so it never
                    // matches and falls through to the V1 reader.
                    st.Read(bom, 0, 4);
                    if(bom.SequenceEqual(new byte[]{0xef,0xbb,0xbf,0x3c}))
                    {
                        st.Seek(0, SeekOrigin.Begin);
                        XElement root;
                        using (XmlReader reader = XmlReader.Create(st, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true }))
                        {
                            root = XElement.Load(reader);
                        }

                        if (root.Element("URL") != null)
                        {
                            throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorWordLoad"));
                        }
                        else
                        {   // ローカルの単語帳
                            wsr = new WordSourceLocalReaderV2File(root);
                        }
                    }
                    else
                    {
                        wsr = new WordSourceLocalReaderV1File(file);
                    }
                }
                WordSource ws = wsr.Read(onlyMeta);
                return ws;
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.Error);
                throw ex;
            }
            catch (System.Exception ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.Error);
                throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorWordCorrupt") + "0");
            }
        }
    }
}
