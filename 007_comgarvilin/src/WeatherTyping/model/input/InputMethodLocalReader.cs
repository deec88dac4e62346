/*
 * Loads an input method's description from an XML file into a supplied InputMethod: its header,
 * weights by language, the module, name and author of both filters, and the key maps as planes of
 * KeyMap. Read rejects a root Version above xml_version, wraps parse failures in one localized
 * corrupt-file exception, and sets Path only when everything was read. It neither loads the
 * filters nor checks the signature; LoadContent clears IsLoaded, calls it, then does both.
 */
using System;
using System.Collections.Generic;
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
    /// Reads the input method files that InputMethodLocalWriter writes.
    /// </summary>
    public class InputMethodLocalReader
    {
        private static readonly int xml_version = 2;

        private File _file;

        public InputMethodLocalReader(File file)
        {
            _file = file;
        }

        /// <summary>
        /// Fills inputMethod from the file, the key maps into InputFilterKeyMaps; throws when the
        /// file is of a newer format or damaged.
        /// </summary>
        public async Task Read(InputMethod inputMethod)
        {
            XElement root;
            using (Stream stream = await _file.GetInputStream())
            {
                // A key map's character may be a space, which must survive the load.
                root = XElement.Load(stream, LoadOptions.PreserveWhitespace);
            }
            // Without a Version attribute the comparison is false and the file is read as the
            // current format.
            if ((int?)root.Attribute("Version") > xml_version)
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputMethodNew"));
            }
            try
            {
                inputMethod.Version = (int)root.Element("Version");
                inputMethod.Name = (string)root.Element("Name");
                inputMethod.Author = (string)root.Element("Author");
                // Empty entries are dropped, so "ja,,en" gives two languages; a missing Language
                // element makes Split throw NullReferenceException, which the catch below wraps.
                inputMethod.Language = ((string)root.Element("Language")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                inputMethod.Memo = (string)root.Element("Memo");
                // A fresh dictionary, so weights from an earlier read into the same object do not
                // remain; a repeated Language attribute keeps the last value, and an empty element
                // gives null.
                inputMethod.Weight = new Dictionary<string, double?>();
                foreach (XElement weight in root.Elements("Weight"))
                {
                    inputMethod.Weight[(string)weight.Attribute("Language")] = weight.Value == "" ? null : double.Parse(weight.Value, CultureInfo.InvariantCulture);
                }
                inputMethod.Signature = (string)root.Element("Signature");
                XElement keyFilter = root.Element("KeyFilter");
                inputMethod.KeyFilterModule = (string)keyFilter.Element("Module");
                inputMethod.KeyFilterName = (string)keyFilter.Element("Name");
                inputMethod.KeyFilterAuthor = (string)keyFilter.Element("Author");
                XElement inputFilter = root.Element("InputFilter");
                inputMethod.InputFilterModule = (string)inputFilter.Element("Module");
                inputMethod.InputFilterName = (string)inputFilter.Element("Name");
                inputMethod.InputFilterAuthor = (string)inputFilter.Element("Author");
                // Plane and key order is kept, and GetBinary(object) writes the planes in that
                // order. A PhysicalKeyCode of "1,4" ORs to 5; VirtualKey takes only the first
                // character, so an empty one throws IndexOutOfRangeException.
                inputMethod.InputFilterKeyMaps = root.Element("KeyMaps").Elements("Plane").Select(plane =>
                    plane.Elements("KeyMap").Select(keymap => new KeyMap
                    {
                        // The key and its modifiers, as KeyCodeHelper.SplitKeys gives them.
                        PhysicalKey = ((string)keymap.Element("PhysicalKeyCode")).Split(',').Aggregate(0, (code, key) => code | int.Parse(key, CultureInfo.InvariantCulture)),
                        VirtualKey = ((string)keymap.Element("VirtualKeyCode"))[0],
                    }).ToList()).ToList();
            }
            catch (Exception e) when (e is FormatException || e is NullReferenceException || e is ArgumentNullException || e is IndexOutOfRangeException)
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputMethodCorrupt"), e);
            }
            // Set last, so a failed parse leaves Path as it was, though fields assigned before the
            // failure keep their new values.
            inputMethod.Path = _file;
        }
    }
}
