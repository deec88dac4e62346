/*
 * Brings the writable data folder up to date with the files that ship with the program. A Version
 * file there records the program version of the last extraction, and extraction counts as needed
 * when that file is missing or holds an older version. The named folders are then created, plugin
 * files are copied from the read folder when missing or newer, and embedded resources are written
 * out when missing or when extraction is needed, then marked read-only. After a version change the
 * background image is cached once and the cache released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping
{
    /// <summary>
    /// リソース展開
    /// </summary>
    public class ResourceExtractor
    {
        // 展開処理

        /// <summary>
        /// リソース展開
        /// </summary>
        public async Task ExtractResource()
        {
            // Embedded resources are read from the assembly that contains the CommonWT type.
            Assembly assembly = typeof(CommonWT.CommonWT).GetTypeInfo().Assembly;

            // Without a version service the new version is 0.0, which is never greater than a
            // stored one, so resources are then refreshed only when the Version file is missing.
            var newV = DependencyService.Get<Common.DI.IAppVersion>()?.GetVersion() ?? new System.Version(0, 0);
            bool needCopy = false;
            var verFile = await Common.IO.PathManager.GetWriteFolder().GetFile("Version", false);
            if (verFile != null)
            {
                using (Stream sf = await verFile.GetInputStream())
                using (StreamReader reader = new StreamReader(sf))
                {
                    System.Version curV;
                    string t = reader.ReadLine();
                    // A first line that does not parse as a version leaves needCopy false, so such
                    // a file counts as up to date.
                    if (System.Version.TryParse(t, out curV))
                    {
                        // For example, a stored 1.2.5 and a new 1.3.0 set needCopy; an equal or
                        // newer stored version leaves it false.
                        if (newV > curV)
                        {
                            needCopy = true;
                        }
                    }
                }
                if (needCopy)
                {
                    // The old file is removed and verFile cleared so the block below creates a
                    // fresh file instead of writing over the old one.
                    await verFile.Delete();
                    verFile = null;
                }
            }
            else
            {
                needCopy = true;
            }
            if (needCopy)
            {
                if (verFile == null)
                {
                    verFile = await Common.IO.PathManager.GetWriteFolder().GetFile("Version", true);
                }
                using (Stream sf = await verFile.GetOutputStream(false))
                using (StreamWriter writer = new StreamWriter(sf))
                {
                    // The new version, for example "1.3.0", becomes the file's only line, which is
                    // what the next start reads back.
                    writer.WriteLine(newV.ToString());
                    sf.Flush();
                }
            }

            // The entries are resource keys, not paths; the actual folder names come from
            // ResourceManager, and passing true creates each folder if it is missing.
            foreach (var s in _dirs)
            {
                await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(s), true);
            }
            foreach (var s in _copyFiles)
            {
                var fileFrom = await Common.IO.PathManager.GetReadFolder().GetFile(s.Value, false);
                // A plugin that is not shipped beside the program is not copied.
                if (fileFrom == null) continue;

                // The folder already exists from the loop above, so it is only looked up here.
                Common.IO.Folder folderTo = await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(s.Key), false);
                Common.IO.File fileTo = await folderTo.GetFile(s.Value, false);
                // A copy is made when the target is missing or its source was modified later;
                // equal times leave the target alone.
                bool needCache = fileTo == null;
                if (!needCache)
                {
                    var timeFrom = await fileFrom.UpdateTime();
                    var timeTo = await fileTo.UpdateTime();
                    needCache = timeFrom > timeTo;
                }
                if (needCache)
                {
                    await fileFrom.Copy(folderTo, "");
                }
            }
            var ss = typeof(CommonWT.CommonWT).GetTypeInfo().Assembly.GetManifestResourceNames();
            // Existing embedded files are kept unless needCopy is set; they are marked read-only
            // when written, so that flag is cleared first to allow the delete.
            foreach (var s in _resFiles)
            {
                Common.IO.Folder folderTo = await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(s.Key), false);
                var fileTo = await folderTo.GetFile(s.Value, false);
                if (fileTo != null)
                {
                    if (needCopy)
                    {
                        await fileTo.SetReadOnly(false);
                        await fileTo.Delete();
                        fileTo = null;
                    }
                }
                if (fileTo == null)
                {
                    fileTo = await folderTo.GetFile(s.Value, true);
                    // The manifest name is prefix + folder name + "." + file name, e.g.
                    // "com.garvilin.CommonWT.resource." + the FolderSound name + ".click.wav"; a
                    // mismatch gives a null stream.
                    using (Stream sf = assembly.GetManifestResourceStream("com.garvilin.CommonWT.resource." + Common.Resource.ResourceManager.Instance.GetString(s.Key) + "." + s.Value))
                    using (Stream writer = await fileTo.GetOutputStream(false))
                    {
                        // The stream is copied in 32 KB chunks until Read returns 0 at its end.
                        byte[] buffer = new byte[32768];
                        int len;
                        while ((len = sf.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, len);
                        }
                        writer.Flush();
                    }
                    // Marked read-only, which is why a later refresh must clear the flag before
                    // deleting.
                    await fileTo.SetReadOnly(true);
                }
            }
            // Runs only after a version change, when the background image has just been written
            // again above.
            if (needCopy)
            {
                var folderTo = await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString("FolderImage"), false);
                var fileTo1 = await folderTo.GetFile(Common.Resource.ResourceManager.Instance.GetString("ImageBack"), false);
                await fileTo1.Cache();
                fileTo1.DeleteCache();
            }
        }
        
        /// <summary>
        /// Resource keys for every folder that must exist; each key used in the lists below is
        /// included here, so their folders exist before any lookup without creating them.
        /// </summary>
        string[] _dirs = new string[]
        {
            "FolderImage",
            "FolderSound",
            "FolderWord",
            "FolderInputMethod",
            "FolderReplay",
        };

        /// <summary>
        /// Pairs of folder key and file name; the file name is both the name written on disk and
        /// the last part of the embedded resource name.
        /// </summary>
        List<KeyValuePair<string, string>> _resFiles = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string,string>("FolderImage", "back.png"),
            new KeyValuePair<string,string>("FolderSound", "click.wav"),
            new KeyValuePair<string,string>("FolderSound", "count.wav"),
            new KeyValuePair<string,string>("FolderSound", "miss.wav"),
            new KeyValuePair<string,string>("FolderSound", "ok.wav"),
            new KeyValuePair<string,string>("FolderSound", "start.wav"),
            new KeyValuePair<string,string>("FolderSound", "type.wav"),
            new KeyValuePair<string,string>("FolderSound", "button.wav"),
            new KeyValuePair<string,string>("FolderSound", "keyword.wav"),
            new KeyValuePair<string,string>("FolderWord", "word1en.xml"),
            new KeyValuePair<string,string>("FolderWord", "word1jp.xml"),
            new KeyValuePair<string,string>("FolderWord", "word2jp.xml"),
            new KeyValuePair<string,string>("FolderWord", "word3jp.xml"),
            new KeyValuePair<string,string>("FolderWord", "word4jp.xml"),
            new KeyValuePair<string,string>("FolderWord", "wordserverjp.xml"),
            new KeyValuePair<string,string>("FolderWord", "nn_wordnetjp.xml"),
            new KeyValuePair<string,string>("FolderInputMethod", "kb101.keyboard"),
            new KeyValuePair<string,string>("FolderInputMethod", "kb106.keyboard"),
            new KeyValuePair<string,string>("FolderInputMethod", "SoftwareKeyboard.keyboard"),
            new KeyValuePair<string,string>("FolderInputMethod", "qwerty_JP_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "qwerty_JP_v2.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "qwerty_EN_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "qwerty_EN_v2.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "dvorak_JP_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "dvorak_JP_v2.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "dvorak_EN_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "dvorak_EN_v2.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "JISかな_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "JISかな_v2.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "50音かな_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "NICOLA_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "SoftwareKeyboard_JP_v1.keymap"),
            new KeyValuePair<string,string>("FolderInputMethod", "SoftwareKeyboard_EN_v1.keymap"),
        };
        /// <summary>
        /// Files copied from the read folder instead of being embedded; the same file name is used
        /// at the source and at the destination.
        /// </summary>
        List<KeyValuePair<string, string>> _copyFiles = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string,string>("FolderInputMethod", "WeatherTypingPlugin.dll"),
            new KeyValuePair<string,string>("FolderInputMethod", "WeatherTypingPlugin.WPF.dll"),
            new KeyValuePair<string,string>("FolderInputMethod", "WeatherTypingPluginGarvilin.dll"),
            new KeyValuePair<string,string>("FolderInputMethod", "WeatherTypingPluginGarvilin.dll.sig"),
        };
    }
}
