using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.input;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// The input methods in the input-method folder, with the filters their files name, loaded from
    /// the plugin modules in the same folder.
    /// </summary>
    public static class InputMethodFactory
    {
        public const string KeyFilterInterface = "com.garvilin.WeatherTyping.plugin.input.IKeyFilter";
        public const string InputFilterInterface = "com.garvilin.WeatherTyping.plugin.input.IInputFilter";

        public static ObservableCollection<InputMethod> InputMethods { get; set; } = new ObservableCollection<InputMethod>();

        /// <summary>
        /// Loads the plugin modules whose signature holds, then reads the input method files that
        /// are not listed yet and drops the entries whose file is gone. An input method whose file
        /// or filters cannot be loaded is listed as not loaded.
        /// </summary>
        public static async Task Init()
        {
            Folder folder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderInputMethod"), true);

            IPluginLoader loader = DependencyService.Get<IPluginLoader>();
            if (loader != null)
            {
                loader.Init("WeatherTypingPlugin", folder);
                if (loader.GetTypes(KeyFilterInterface).Count == 0 && loader.GetTypes(InputFilterInterface).Count == 0)
                {
                    foreach (File module in await folder.GetFiles("*." + ResourceManager.Instance.GetString("PluginExt")))
                    {
                        if (await loader.CheckSignature(module.PathName) == null)
                        {
                            LogWriter.Instance.Out("InputMethodFactory:" + module.PathName + ":" + ResourceManager.Instance.GetString("ErrorPluginSecurity"), LogWriter.LogLevel.Error);
                            continue;
                        }
                        loader.LoadPlugin(module.PathName, KeyFilterInterface);
                        loader.LoadPlugin(module.PathName, InputFilterInterface);
                    }
                }
            }

            List<string> filenames = new List<string>();
            List<int> indexMap = new List<int>();
            await InputMethodLocal.GetInputMethodList(filenames, indexMap);
            List<File> files = indexMap.Select(x => new File(System.IO.Path.Combine(folder.PathName, filenames[x]))).ToList();
            foreach (File file in files)
            {
                if (InputMethods.Any(x => string.Compare(x.Path?.PathName, file.PathName, true) == 0))
                {
                    continue;
                }
                InputMethodLocal inputMethod = new InputMethodLocal { Path = file };
                try
                {
                    await LoadContent(inputMethod);
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("InputMethodFactory:" + file.PathName + ":" + e.Message, LogWriter.LogLevel.Error);
                }
                InputMethods.Add(inputMethod);
            }
            foreach (InputMethod inputMethod in InputMethods.Where(x => !files.Any(y => string.Compare(x.Path?.PathName, y.PathName, true) == 0)).ToList())
            {
                InputMethods.Remove(inputMethod);
            }
        }

        /// <summary>
        /// The input method of this author, name and version, or null.
        /// </summary>
        public static InputMethod Find(string author, string name, int version)
        {
            return InputMethods.FirstOrDefault(x => x.Author == author && x.Name == name && x.Version == version);
        }

        /// <summary>
        /// Reads the input method's file again and gives it new instances of the filters it names,
        /// the input filter with the file's key maps. Throws when a filter cannot be loaded or the
        /// signature does not hold.
        /// </summary>
        public static async Task LoadContent(InputMethod inputMethod)
        {
            inputMethod.IsLoaded = false;
            await new InputMethodLocalReader(inputMethod.Path).Read(inputMethod);

            IPluginLoader loader = DependencyService.Get<IPluginLoader>();
            string folder = System.IO.Path.GetDirectoryName(inputMethod.Path.PathName);
            string ext = "." + ResourceManager.Instance.GetString("PluginExt");
            inputMethod.KeyFilter = loader?.LoadPlugin(System.IO.Path.Combine(folder, inputMethod.KeyFilterModule + ext), KeyFilterInterface, inputMethod.KeyFilterName, false) as IKeyFilter;
            inputMethod.InputFilter = loader?.LoadPlugin(System.IO.Path.Combine(folder, inputMethod.InputFilterModule + ext), InputFilterInterface, inputMethod.InputFilterName, false) as IInputFilter;
            if (inputMethod.KeyFilter == null || inputMethod.InputFilter == null)
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputMethodNoModule"));
            }
            inputMethod.KeyFilter.InputMethodInfo(inputMethod.Author, inputMethod.Name, inputMethod.Version);
            inputMethod.InputFilter.KeyMaps = inputMethod.InputFilterKeyMaps;
            inputMethod.InputFilter.InputMethodInfo(inputMethod.Author, inputMethod.Name, inputMethod.Version);
            inputMethod.InputFilter.InitKeyMap();
            if (!inputMethod.Check())
            {
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputMethodCorrupt"));
            }
            inputMethod.IsLoaded = true;
        }
    }
}
