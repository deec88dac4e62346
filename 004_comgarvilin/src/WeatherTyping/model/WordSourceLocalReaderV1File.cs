/*
 * Reads the plain-text word-book format. The name comes from the file name, the encoding is
 * detected from the first 100 bytes, and the body is read as pairs of lines: display text, then
 * reading. Blank lines between pairs start a new part, and a blank reading line ends the file.
 * With onlyMeta only the name is filled in.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model
{
    public class WordSourceLocalReaderV1File : IWordSourceReader
    {
        private File _file;
        public WordSourceLocalReaderV1File(File file)
        {
            _file = file;
        }

        public WordSource Read(bool onlyMeta)
        {
            var ws = new WordSourceLocal();
            try
            {
                ws.Name = Path.GetFileNameWithoutExtension(_file.Name);
                string buf;
                if (onlyMeta == true)
                    return ws;

                File file = new File(_file.Name);
                byte[] buffer = new byte[100];
                int c = 0;
                using (Stream st = _file.GetInputStream())
                {
                    // Only the c bytes actually read are passed to the detector; a null result is
                    // reported as ErrorWordCorrupt with "0".
                    c = st.Read(buffer, 0, buffer.Length);
                }
                var enc = EncodeDetector.Detect(buffer, c);
                if (enc == null)
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorWordCorrupt") + "0");

                int index_parts = 0;
                using (Stream st = _file.GetInputStream())
                using (StreamReader sr = new StreamReader(st, enc))
                {
                    int index_line = 0;
                    while ((buf = sr.ReadLine()) != null)
                    {
                        index_line++;
                        if (buf.Equals(string.Empty))
                        {
                            // A blank line moves on to the next part only once the current part
                            // has a word, so leading or repeated blank lines never create empty
                            // parts.
                            if (ws.Words.Count > index_parts)
                                index_parts++;
                            continue;
                        }
                        Words.Word w = new Words.Word();
                        w.Kanji = buf;
                        // 読み
                        buf = sr.ReadLine();
                        if (buf == null)
                        {
                            // Here index_line is the 1-based line of the display text whose
                            // reading is missing.
                            throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorWordCorrupt") + index_line);
                        }
                        index_line++;
                        if (buf.Equals(string.Empty))
                        {   // 終端
                            // The pending display line is dropped, and no further lines are read.
                            break;
                        }

                        w.Hira = buf;
                        // Parts are created on their first word. Example: lines A, a, blank, B, b
                        // give part 0 [A/a] and part 1 [B/b].
                        if (ws.Words.Count <= index_parts)
                        {   // 品詞の追加
                            ws.Words.Add(new ObservableCollection<Common.UI.ISmartListItem>());
                        }
                        ws.Words[index_parts].Add(w);
                    }
                }
                return ws;
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.Error);
                // Only IOException is caught here; other exceptions pass up to WordSourceFactory
                // unlogged.
                throw ex;
            }
        }
    }
}
