/*
 * Lists the input method files kept in the app's writable storage and serialises an input method
 * into one byte array. GetInputMethodList reads the input method subfolder, filtered by the
 * configured extension, and appends each file's path relative to that subfolder to the caller's
 * list. GetBinary joins the text fields with spaces, encodes them as UTF-8, and appends the key
 * filter and input filter byte arrays in that fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputMethodLocal : InputMethod
    {
        public static async Task GetInputMethodList(List<string> filenames, List<int> indexMap)
        {
            Folder storage = PathManager.GetWriteFolder();
            Folder inputMethod_folder = await storage.GetFolder(ResourceManager.Instance.GetString("FolderInputMethod"), false);
            File[] files = await inputMethod_folder.GetFiles("*." + ResourceManager.Instance.GetString("InputMethodExt"));
            List<int> newIndexMap = new List<int>();
            FolderSort folderSort = new FolderSort('\\', true, false);
            // Sorting fills newIndexMap from the file paths and the caller's indexMap, while
            // filenames below are appended in the order of the files array.
            folderSort.Sort(files.Select(x => x.PathName).ToList(), indexMap, newIndexMap);
            foreach (File file in files)
            {
                int pathCount = storage.PathName.Split(System.IO.Path.DirectorySeparatorChar).Count();
                // Segments with index greater than pathCount are kept, which drops the storage
                // path plus the input method folder; with storage "a/b" (pathCount 2) and file
                // "a/b/IM/x.ext", only "x.ext" remains.
                string name = System.IO.Path.Combine(file.PathName.Split(System.IO.Path.DirectorySeparatorChar).Where((x, index) => index > pathCount).ToArray());
                filenames.Add(name);

            }
        }

        public override byte[] GetBinary()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(Name + " ");
            buf.Append(Author + " ");

            foreach (string language in Language)
            {
                buf.Append(language + " ");
            }

            foreach (KeyValuePair<string, double?> pair in Weight)
            {
                buf.Append(pair.Key + " ");
                // Each weight is written with one decimal, so 2 becomes "2.0" followed by two
                // spaces; a null weight formats as an empty string.
                buf.Append(String.Format("{0:0.0} ", pair.Value) + " ");
            }
            buf.Append(KeyFilterModule + " ");
            buf.Append(KeyFilterName + " ");
            buf.Append(KeyFilterAuthor + " ");
            buf.Append(InputFilterModule + " ");
            buf.Append(InputFilterName + " ");
            buf.Append(InputFilterAuthor + " ");

            byte[] data = Encoding.UTF8.GetBytes(buf.ToString());
            byte[] keyCustom = GetBinary(KeyFilter);
            byte[] binary = GetBinary(InputFilter);

            // The result is the UTF-8 text, then the key filter bytes, then the input filter
            // bytes, with no length prefixes between them.
            byte[] dataWithKeyCustom = new byte[data.Length + keyCustom.Length + binary.Length];
            Array.Copy(data, 0, dataWithKeyCustom, 0, data.Length);
            Array.Copy(keyCustom, 0, dataWithKeyCustom, data.Length, keyCustom.Length);
            Array.Copy(binary, 0, dataWithKeyCustom, data.Length + keyCustom.Length, binary.Length);
            return dataWithKeyCustom;
        }
    }
}
