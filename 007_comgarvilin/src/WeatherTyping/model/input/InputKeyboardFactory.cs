using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// The keyboards in the input-method folder.
    /// </summary>
    public static class InputKeyboardFactory
    {
        public static ObservableCollection<InputKeyboardImpl> InputKeyboards { get; set; } = new ObservableCollection<InputKeyboardImpl>();

        /// <summary>
        /// Reads the keyboard files that are not listed yet and drops the entries whose file is
        /// gone. A file that cannot be read is listed as not loaded.
        /// </summary>
        public static async Task Init()
        {
            Folder folder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderInputMethod"), true);
            File[] files = await folder.GetFiles("*." + ResourceManager.Instance.GetString("InputKeyboardExt"));
            foreach (File file in files.OrderBy(x => x.PathName, StringComparer.Ordinal))
            {
                if (InputKeyboards.Any(x => string.Compare(x.Path?.PathName, file.PathName, true) == 0))
                {
                    continue;
                }
                InputKeyboardLocal keyboard = new InputKeyboardLocal { Path = file };
                try
                {
                    await LoadContent(keyboard);
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("InputKeyboardFactory:" + file.PathName + ":" + e.Message, LogWriter.LogLevel.Error);
                }
                InputKeyboards.Add(keyboard);
            }
            foreach (InputKeyboardImpl keyboard in InputKeyboards.Where(x => !files.Any(y => string.Compare(x.Path?.PathName, y.PathName, true) == 0)).ToList())
            {
                InputKeyboards.Remove(keyboard);
            }
        }

        /// <summary>
        /// The keyboard of this author, name and version, or null.
        /// </summary>
        public static InputKeyboardImpl Find(string author, string name, int version)
        {
            return InputKeyboards.FirstOrDefault(x => x.Author == author && x.Name == name && x.Version == version);
        }

        /// <summary>
        /// Reads the keyboard's file again.
        /// </summary>
        public static async Task LoadContent(InputKeyboardImpl inputKeyboard)
        {
            await new InputKeyboardLocalReader(inputKeyboard.Path).Read(inputKeyboard);
        }
    }
}
