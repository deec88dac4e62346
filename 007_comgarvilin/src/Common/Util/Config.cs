/*
 * Holds settings as strings under a section and key. The typed getters and setters convert through
 * invariant-culture text, so a value stored by SetInt or SetDouble reads back the same on any
 * locale. ConfigReaderXML and ConfigWriterXML move the Sections dictionary to and from a file.
 */
using System.Collections.Generic;
using System.Globalization;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// Settings kept as text values by section and key; a reader fills them and a writer saves them.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Section name to key to value, in the order they were first set.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>();

        public string GetString(string section, string key, string defaultValue)
        {
            // Both the section and the key must exist; a miss at either level returns the default,
            // and reading never adds a section.
            if (Sections.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var value))
            {
                return value;
            }
            return defaultValue;
        }

        public void SetString(string section, string key, string value)
        {
            // The section is made on first use; a later call with the same key overwrites the
            // value, and a null value is stored as is.
            if (!Sections.TryGetValue(section, out var keys))
            {
                keys = new Dictionary<string, string>();
                Sections[section] = keys;
            }
            keys[key] = value;
        }

        public int GetInt(string section, string key, int defaultValue)
        {
            // A missing key gives null here, which TryParse rejects, so a missing value and an
            // unparsable one such as "12a" both yield defaultValue.
            return int.TryParse(GetString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public void SetInt(string section, string key, int value)
        {
            SetString(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public double GetDouble(string section, string key, double defaultValue)
        {
            return double.TryParse(GetString(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public void SetDouble(string section, string key, double value)
        {
            // "R" keeps enough digits to parse back the same double, and the invariant culture
            // writes 2.5 as "2.5", never "2,5".
            SetString(section, key, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
