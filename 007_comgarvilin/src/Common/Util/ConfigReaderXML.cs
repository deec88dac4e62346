/*
 * Loads an XML file into a Config by calling SetString for each Item, so its values merge into
 * what the Config already holds.
 */
using System.IO;
using System.Xml.Linq;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// Reads the XML that ConfigWriterXML writes:
    /// &lt;Config&gt;&lt;Section Name=".."&gt;&lt;Item Key=".." Value=".."/&gt;..&lt;/Section&gt;..&lt;/Config&gt;.
    /// </summary>
    public class ConfigReaderXML : IConfigReader
    {
        public void Read(Config config, TextReader reader)
        {
            var root = XDocument.Load(reader).Root;
            foreach (var section in root.Elements("Section"))
            {
                string name = (string)section.Attribute("Name");
                foreach (var item in section.Elements("Item"))
                {
                    // A missing Value attribute casts to null and is stored as null; a repeated
                    // Key in one section overwrites the earlier value.
                    config.SetString(name, (string)item.Attribute("Key"), (string)item.Attribute("Value"));
                }
            }
        }
    }
}
