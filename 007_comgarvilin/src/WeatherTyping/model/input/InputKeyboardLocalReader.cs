/*
 * Loads a keyboard from an XML file into an InputKeyboardImpl the caller supplies. Read parses the
 * whole stream, refuses a root Version attribute above xml_version, then copies the header
 * elements and builds the rows of keys from KeyBoard/KeyLine/KeyTop in document order. Parse
 * failures become one localized corrupt-file exception, and Check runs only after every field is
 * set. Path and IsLoaded are set last, so they change only when every step succeeds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.input;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// Reads the keyboard files that InputKeyboardLocalWriter writes.
    /// </summary>
    public class InputKeyboardLocalReader
    {
        private static readonly int xml_version = 1;

        private File _file;

        public InputKeyboardLocalReader(File file)
        {
            _file = file;
        }

        /// <summary>
        /// Fills inputKeyboard from the file; throws when the file is of a newer format, damaged,
        /// or not signed by an author whose key is known.
        /// </summary>
        public async Task Read(InputKeyboardImpl inputKeyboard)
        {
            XElement root;
            using (Stream stream = await _file.GetInputStream())
            {
                root = XElement.Load(stream);
            }
            // A missing Version attribute gives null, the comparison is then false, and the file
            // is read as the current format.
            if ((int?)root.Attribute("Version") > xml_version)
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputKeyboardNew"));
            }
            try
            {
                inputKeyboard.Version = (int)root.Element("Version");
                inputKeyboard.Name = (string)root.Element("Name");
                inputKeyboard.Author = (string)root.Element("Author");
                inputKeyboard.Memo = (string)root.Element("Memo");
                inputKeyboard.Signature = (string)root.Element("Signature");
                // ToList runs the lazy queries here, inside the try, so a bad key throws where the
                // catch can wrap it. An undefined key code still loads, and its Label is then the
                // number as text, as enum ToString gives it.
                inputKeyboard.KeyLines = root.Element("KeyBoard").Elements("KeyLine").Select(line => new InputKeyboardImpl.KeyLine
                {
                    KeyTops = line.Elements("KeyTop").Select(key => new InputKeyboardImpl.KeyTop
                    {
                        KeyCode = (int)key.Element("KeyCode"),
                        Label = ((WTKeyCode)(int)key.Element("KeyCode")).ToString(),
                        Margin = double.Parse((string)key.Element("Margin"), CultureInfo.InvariantCulture),
                        Width = double.Parse((string)key.Element("Width"), CultureInfo.InvariantCulture),
                        Height = double.Parse((string)key.Element("Height"), CultureInfo.InvariantCulture),
                        IsHome = (bool)key.Element("IsHome"),
                    }).ToList()
                }).ToList();
            }
            catch (Exception e) when (e is FormatException || e is NullReferenceException || e is ArgumentNullException)
            {
                // A missing element gives ArgumentNullException from a cast or
                // NullReferenceException from Element on null, and a malformed number or flag
                // gives FormatException. Fields assigned before the failure keep their new values.
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputKeyboardCorrupt"), e);
            }
            if (!inputKeyboard.Check())
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputKeyboardCorrupt"));
            }
            inputKeyboard.Path = _file;
            inputKeyboard.IsLoaded = true;
        }
    }
}
