/*
 * Saves an input method as an XML file with format version 2. Write first recomputes the weights,
 * then asks the plugin loader for the assemblies of the key filter and input filter types. It
 * builds one document holding the metadata, per-language weights, a signature made with the given
 * key, module references for both filters, and every key map plane. The document is saved to the
 * writer's file stream. An IOException is logged and rethrown as a general exception that names
 * the input method.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Security;
using System.Xml.Linq;

using Xamarin.Forms;
using com.garvilin.WeatherTyping.plugin;
using System.IO;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.model.input;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputMethodLocalWriter : IInputMethodWriter
    {
        private File _file;
        /// <summary>
        /// Written as the Version attribute of the root element; it is separate from the input
        /// method's own Version element.
        /// </summary>
        private static readonly int xml_version = 2;

        public InputMethodLocalWriter(File file)
        {
            _file = file;
        }

        public async Task Write(InputMethod inputMethod, Signature key)
        {
            // The input method must be an InputMethodLocal; any other type gives null here and
            // fails at the next dereference, outside the IOException handler.
            InputMethodLocal inputMethodLocal = inputMethod as InputMethodLocal;
            FileHash hash = new FileHash();
            try
            {
                // Weights are recomputed before the XML is built, so the Weight elements and the
                // signature computed afterwards see the current values.
                inputMethodLocal.Weight = await inputMethodLocal.CalcWeight();
                using (Stream stream = await _file.GetOutputStream(false))
                {
                    XDocument xDocuments = new XDocument(new XDeclaration("1.0","UTF-8","yes"));

                    IPluginLoader loader = DependencyService.Get<IPluginLoader>();
                    loader.GetAssembly(inputMethodLocal.KeyFilter.GetType().FullName);
                    loader.GetAssembly(inputMethodLocal.InputFilter.GetType().FullName);
                    
                    xDocuments.Add(new XElement("InputMethod", new XAttribute("Version", xml_version)
                        , new XElement("Version", inputMethodLocal.Version)
                        , new XElement("Name", inputMethodLocal.Name)
                        , new XElement("Author", inputMethodLocal.Author)
                        , new XElement("Language", String.Join(",", inputMethodLocal.Language))
                        , new XElement("Memo", inputMethodLocal.Memo)
                        , from x in inputMethodLocal.Weight
                          select new XElement("Weight", new XAttribute("Language", x.Key), x.Value.HasValue ? String.Format("{0:0.0}", x.Value) : "")
                        , new XElement("Signature", inputMethodLocal.Sign(key))
                        , new XElement("KeyFilter", new XElement("Module", inputMethodLocal.KeyFilterModule)
                                                  , new XElement("Name", inputMethodLocal.KeyFilterName)
                                                  , new XElement("Author", inputMethodLocal.KeyFilterAuthor))
                        , new XElement("InputFilter", new XElement("Module", inputMethodLocal.InputFilterModule)
                                                    , new XElement("Name", inputMethodLocal.InputFilterName)
                                                    , new XElement("Author", inputMethodLocal.InputFilterAuthor))
                        , new XElement("KeyMaps", from plane in inputMethodLocal.InputFilter.KeyMaps
                                                  select new XElement("Plane", from keymap in plane
                                                                               select new XElement("KeyMap",
                                                                                       new XElement("PhysicalKeyCode", String.Join(",", KeyCodeHelper.SplitKeys(keymap.PhysicalKey))),
                                                                                       new XElement("VirtualKeyCode", (char)keymap.VirtualKey))))));
                    xDocuments.Save(stream);
                }
            }
            catch (IOException e)
            {
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                // Only IOException is converted; the stream has already been disposed by the using
                // block when this runs, and other exceptions pass through unchanged.
                throw new Exception(String.Format(ResourceManager.Instance.GetString("ErrorPluginLoad"), inputMethod.Name, e.Message));
            }
        }
    }
}
