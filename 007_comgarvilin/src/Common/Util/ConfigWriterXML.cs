/*
 * Builds the whole XML tree of a Config in memory and saves it in one step: one Section element
 * per section, one Item per key.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// Writes a Config as XML for ConfigReaderXML.
    /// </summary>
    public class ConfigWriterXML : IConfigWriter
    {
        public void Write(Config config, TextWriter writer)
        {
            // Null values are left out because an XAttribute cannot hold null, so a section with
            // only nulls writes an empty Section element.
            var root = new XElement("Config",
                config.Sections.Select(section => new XElement("Section",
                    new XAttribute("Name", section.Key),
                    section.Value.Where(item => item.Value != null).Select(item => new XElement("Item",
                        new XAttribute("Key", item.Key),
                        new XAttribute("Value", item.Value))))));
            new XDocument(root).Save(writer);
        }
    }
}
