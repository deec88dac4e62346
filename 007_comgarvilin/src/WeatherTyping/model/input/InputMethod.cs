using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.plugin.input;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// An input method: a key filter and an input filter, named by their module, type and author,
    /// with the key maps the input filter works from.
    /// </summary>
    public abstract class InputMethod
    {
        public string ID
        {
            get { return Author + ":" + Name + ":" + Version; }
        }
        public string Name { get; set; }
        public string Author { get; set; }
        public int Version { get; set; }
        public string Memo { get; set; }
        public List<string> Language { get; set; } = new List<string>();
        /// <summary>
        /// Score weight by language; null where none is set.
        /// </summary>
        public Dictionary<string, double?> Weight { get; set; } = new Dictionary<string, double?>();
        public string Signature { get; set; }

        public string KeyFilterModule { get; set; }
        public string KeyFilterName { get; set; }
        public string KeyFilterAuthor { get; set; }
        public string InputFilterModule { get; set; }
        public string InputFilterName { get; set; }
        public string InputFilterAuthor { get; set; }
        /// <summary>
        /// The key maps read from the file, handed to the input filter when it is loaded.
        /// </summary>
        public List<List<KeyMap>> InputFilterKeyMaps { get; set; }

        public IKeyFilter KeyFilter { get; set; }
        public IInputFilter InputFilter { get; set; }

        public File Path { get; set; }
        /// <summary>
        /// Whether the content and both filters are loaded.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// The bytes the signature covers.
        /// </summary>
        public abstract byte[] GetBinary();

        /// <summary>
        /// The signed part of a filter: an input filter's key maps, each plane as its number of keys
        /// and then each key's two codes; nothing for other filters.
        /// </summary>
        public byte[] GetBinary(object filter)
        {
            IInputFilter inputFilter = filter as IInputFilter;
            if (inputFilter == null || inputFilter.KeyMaps == null)
            {
                return new byte[0];
            }
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                foreach (List<KeyMap> plane in inputFilter.KeyMaps)
                {
                    writer.Write(plane.Count);
                    foreach (KeyMap keymap in plane)
                    {
                        writer.Write(keymap.PhysicalKey);
                        writer.Write(keymap.VirtualKey);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public string Sign(Signature key)
        {
            return key.Sign(GetBinary());
        }

        /// <summary>
        /// Verifies the signature when the author has a known key; any other author passes.
        /// </summary>
        public bool Check()
        {
            Signature key = KnownSignature.GetPublicKey(Author);
            if (key == null)
            {
                return true;
            }
            return Signature != null && key.Verify(GetBinary(), Signature);
        }

        /// <summary>
        /// The weights for the languages of this input method: the weight set for each, or null.
        /// </summary>
        public Task<Dictionary<string, double?>> CalcWeight()
        {
            Dictionary<string, double?> weight = new Dictionary<string, double?>();
            foreach (string language in Language.Distinct())
            {
                weight[language] = Weight != null && Weight.ContainsKey(language) ? Weight[language] : null;
            }
            return Task.FromResult(weight);
        }

        /// <summary>
        /// The input method chosen when a player has none: the one named as the QWERTY input method.
        /// </summary>
        public bool IsDefault()
        {
            return Name == ResourceManager.Instance.GetString("InputMethodQwerty");
        }

        /// <summary>
        /// An input method for a software keyboard types characters, so each of its keys is the
        /// character it types.
        /// </summary>
        public bool IsSoftwareKeybaord()
        {
            List<List<KeyMap>> keymaps = InputFilter?.KeyMaps ?? InputFilterKeyMaps;
            if (keymaps == null || !keymaps.Any(x => x.Count > 0))
            {
                return false;
            }
            return keymaps.All(x => x.All(y => y.PhysicalKey == y.VirtualKey));
        }
    }
}
