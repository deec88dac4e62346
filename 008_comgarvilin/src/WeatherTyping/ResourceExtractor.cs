/*
 * Prepares the writable data folder. It records the running file version, creates the data
 * subfolders, copies plugin files from the read folder when they are newer, and extracts embedded
 * resources from the assembly that holds CommonWT. A "Version" file in the write folder decides
 * whether a refresh is needed: when that file is missing or older than the running version,
 * needCopy forces every listed resource to be deleted and written again. Folder names are keys
 * resolved through ResourceManager, so its loaders must be registered before ExtractResource runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using com.garvilin.Common.Resource;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping
{
    public class ResourceExtractor
    {
        /// <summary>
        /// Keys of the subfolders created under the write folder; each key is resolved to a folder
        /// name through ResourceManager.
        /// </summary>
        private string[] _dirs =
        {
            "FolderImage",
            "FolderSound",
            "FolderWord",
            "FolderInputMethod",
            "FolderReplay",
        };

        /// <summary>
        /// Pairs of folder key and file name for files extracted from embedded resources. The key
        /// picks the target folder and also forms part of the manifest resource name.
        /// </summary>
        private List<KeyValuePair<string, string>> _resFiles = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("FolderImage", "back.png"),
            new KeyValuePair<string, string>("FolderSound", "click.wav"),
            new KeyValuePair<string, string>("FolderSound", "count.wav"),
            new KeyValuePair<string, string>("FolderSound", "miss.wav"),
            new KeyValuePair<string, string>("FolderSound", "ok.wav"),
            new KeyValuePair<string, string>("FolderSound", "start.wav"),
            new KeyValuePair<string, string>("FolderSound", "type.wav"),
            new KeyValuePair<string, string>("FolderSound", "button.wav"),
            new KeyValuePair<string, string>("FolderSound", "keyword.wav"),
            new KeyValuePair<string, string>("FolderWord", "word1en.xml"),
            new KeyValuePair<string, string>("FolderWord", "word1jp.xml"),
            new KeyValuePair<string, string>("FolderWord", "word2jp.xml"),
            new KeyValuePair<string, string>("FolderWord", "word3jp.xml"),
            new KeyValuePair<string, string>("FolderWord", "word4jp.xml"),
            new KeyValuePair<string, string>("FolderWord", "wordserverjp.xml"),
            new KeyValuePair<string, string>("FolderWord", "nn_wordnetjp.xml"),
            new KeyValuePair<string, string>("FolderInputMethod", "kb101.keyboard"),
            new KeyValuePair<string, string>("FolderInputMethod", "kb106.keyboard"),
            new KeyValuePair<string, string>("FolderInputMethod", "SoftwareKeyboard.keyboard"),
            new KeyValuePair<string, string>("FolderInputMethod", "qwerty_JP_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "qwerty_JP_v2.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "qwerty_EN_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "qwerty_EN_v2.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "dvorak_JP_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "dvorak_JP_v2.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "dvorak_EN_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "dvorak_EN_v2.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "JISかな_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "JISかな_v2.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "50音かな_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "NICOLA_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "SoftwareKeyboard_JP_v1.keymap"),
            new KeyValuePair<string, string>("FolderInputMethod", "SoftwareKeyboard_EN_v1.keymap"),
        };

        /// <summary>
        /// Pairs of folder key and file name for files copied from the read folder instead of
        /// extracted. These are refreshed by update time, not by the version check.
        /// </summary>
        private List<KeyValuePair<string, string>> _copyFiles = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("FolderInputMethod","WeatherTypingPlugin.dll"),
            new KeyValuePair<string, string>("FolderInputMethod","WeatherTypingPlugin.WPF.dll"),
            new KeyValuePair<string, string>("FolderInputMethod","WeatherTypingPluginGarvilin.dll"),
            new KeyValuePair<string, string>("FolderInputMethod","WeatherTypingPluginGarvilin.dll.sig"),
        };

        public async Task ExtractResource()
        {
            Assembly asm = typeof(CommonWT.CommonWT).GetTypeInfo().Assembly;

            //
            // バージョンチェック
            //
            Version newV = Common.DI.AppVersion.GetVersion() ?? new Version(0, 0);
            // A missing assembly version falls back to 0.0, which is never greater than any parsed
            // stored version, so on its own it never triggers a refresh once a Version file
            // exists.
            bool needCopy = false;
            Common.IO.File verFile = await Common.IO.PathManager.GetWriteFolder().GetFile("Version", false);
            if (verFile != null)
            {
                using (Stream fs = await verFile.GetInputStream())
                using (StreamReader reader = new StreamReader(fs))
                {
                    if (Version.TryParse(reader.ReadLine(), out Version version))
                    {
                        if (newV > version)
                        {
                            needCopy = true;
                        }
                    }
                }

                // The old Version file is deleted and set to null so that the block below
                // recreates it and writes the current version.
                if (needCopy)
                {
                    await verFile.Delete();
                    verFile = null;
                }
            }
            else
            {
                // A missing Version file counts as needing a refresh.
                needCopy = true;
            }

            if (needCopy)
            {
                if (verFile == null)
                {
                    verFile = await Common.IO.PathManager.GetWriteFolder().GetFile("Version", true);
                }

                using (Stream fs = await verFile.GetOutputStream(false))
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    writer.WriteLine(newV.ToString());
                    fs.Flush();
                }
            }

            // Each subfolder is requested with true so it exists before the loops below look it up
            // without that argument.
            foreach (string dir in _dirs)
            {
                await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(dir), true);
            }

            foreach (KeyValuePair<string, string> copyFile in _copyFiles)
            {
                Common.IO.File fileFrom = await Common.IO.PathManager.GetReadFolder().GetFile(copyFile.Value);
                Common.IO.Folder folderTo = await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(copyFile.Key));
                Common.IO.File fileTo = await folderTo.GetFile(copyFile.Value);

                // A plugin file is copied when the destination is missing or the source has a
                // later update time; an up-to-date copy is left alone whatever needCopy says.
                if (fileTo == null || await fileFrom.UpdateTime() > await fileTo.UpdateTime())
                {
                    await fileFrom.Copy(folderTo);
                }
            }

            string[] rese = typeof(CommonWT.CommonWT).GetTypeInfo().Assembly.GetManifestResourceNames();
            foreach (KeyValuePair<string, string> resFile in _resFiles)
            {
                Common.IO.File fileTo = await (await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(resFile.Key))).GetFile(resFile.Value);
                // Extracted files are marked read-only when written, so the flag is cleared before
                // the file is deleted on a refresh.
                if (fileTo != null)
                {
                    if (needCopy)
                    {
                        await fileTo.SetReadOnly(false);
                        await fileTo.Delete();
                        fileTo = null;
                    }
                }

                // A file reaches this point when it is missing or was just deleted, so a file
                // removed from the write folder is restored even when no version refresh is
                // needed.
                if (fileTo == null)
                {
                    fileTo = await (await Common.IO.PathManager.GetWriteFolder().GetFolder(Common.Resource.ResourceManager.Instance.GetString(resFile.Key))).GetFile(resFile.Value, true);
                    // The manifest name joins a fixed prefix, the resolved folder name and the
                    // file name with dots. If FolderSound resolved to Sound, click.wav would be
                    // read from com.garvilin.CommonWT.resource.Sound.click.wav.
                    using (Stream fs = asm.GetManifestResourceStream("com.garvilin.CommonWT.resource." + Common.Resource.ResourceManager.Instance.GetString(resFile.Key) + "." + resFile.Value))
                    using (Stream fw = await fileTo.GetOutputStream(false))
                    {
                        byte[] buf = new byte[32768];
                        int len;
                        // Copies in 32 KB chunks until Read returns 0 at the end of the stream.
                        while ((len = fs.Read(buf, 0, buf.Length)) > 0)
                        {
                            fw.Write(buf, 0, len);
                        }
                        fw.Flush();
                    }
                    await fileTo.SetReadOnly(true);
                }
            }
        }
    }
}
