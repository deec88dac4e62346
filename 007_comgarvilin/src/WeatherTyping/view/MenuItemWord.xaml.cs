/*
 * View code for the word-list menu item. It copies word files picked by the user into the word
 * folder, reloads the list and selects the first added file. It deletes the files of removed
 * entries and forwards selection and help events to the bound MenuItemWord. The last used
 * directory is kept for the next file picker.
 */
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.word;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemWordUI : ContentView
    {
        public MenuItemWordUI()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Directory offered to the picker on the next add. It is set after a successful add, from
        /// the first copied file's destination path.
        /// </summary>
        private string _directory;
        private bool OnCanDelete(Selector.Item x)
        {
            // Entries whose author equals the known signature value cannot be deleted; every other
            // entry can.
            if ((x as MenuItemWord.WordDisplay).Author == Common.Security.KnownSignature.GarvilinSystem)
            {
                return false;
            }
            return true;
        }
        public LayoutConditionManager LayoutManager { set { value.AddElement(_content); } }
        void OnHelp(object sender, EventArgs e)
        {
            MenuItemWord item = BindingContext as MenuItemWord;
            item?.HelpClicked?.Invoke(sender);
        }
        public void OnSelectionChanged(object sender, EventArgs args)
        {
            MenuItemWord item = BindingContext as MenuItemWord;
            item?.SelectionChanged?.Invoke(sender, null);
        }
        async void OnAdd(object sender, EventArgs args)
        {
            MenuItemWord item = BindingContext as MenuItemWord;
            string select = null;
            try
            {
                // Ref(true) is paired with Ref(false) in finally, so the closing call runs even on
                // an early return with no files or after an IOException.
                item.Ref?.Invoke(true);
                var files = await DependencyService.Get<IFilePicker>()?.PickFile(false,
                    ResourceManager.Instance.GetString("OpenTitle"),
                    _directory,
                    ResourceManager.Instance.GetString("OpenWord"),
                    new List<string>
                    {
                        "text/xml",
                        "text/plain"
                    },
                    new List<string>
                    {
                        "xml",
                        "txt"
                    },
                    ResourceManager.Instance.GetString("ButtonOpen"), true
                    );
                if (files == null) return;
                foreach (var file in files)
                {
                    // Item1 is the source opened here, and Item2 supplies the file name used in
                    // the word folder. The source is cached first, and its cache is removed after
                    // the copy.
                    var fileSrc = new Common.IO.File(file.Item1);
                    await fileSrc.Cache();
                    var fileDest = await (await PathManager.GetWriteFolder()
                        .GetFolder(ResourceManager.Instance.GetString("FolderWord"), false))
                        .GetFile(Path.GetFileName(file.Item2), true);
                    // Only the first copied file's path is kept, so with several files, that one
                    // is selected afterwards.
                    if (select == null) select = fileDest.PathName;
                    using (var streamSrc = await fileSrc.GetInputStream())
                    using (var streamDest = await fileDest.GetOutputStream(false))
                    {
                        await streamSrc.CopyToAsync(streamDest);
                    }
                    fileSrc.DeleteCache();
                }
                // The factory is reinitialised before InitWord, so the new files are found when
                // the list is rebuilt.
                await WordSourceFactory.Init();
                await item.InitWord();
                var selectWord = item.Items.Where(x => (x as MenuItemWord.WordDisplay).FileName == Path.GetFileName(select))
                    .Select(x => x as MenuItemWord.WordDisplay);
                // Selects the added file only when exactly one entry has its file name; otherwise
                // InitWord's choice stays.
                if (selectWord.Count() == 1) item.Selected = selectWord.First();
                if (files.Count() > 0) _directory = Path.GetDirectoryName(select);
            }
            catch (IOException error)
            {
                // An IOException is logged as a warning and stops the add; files copied before the
                // failure stay in the word folder.
                Common.Log.LogWriter.Instance.Out("MenuItemWord:OnRef:" + error.Message, Common.Log.LogWriter.LogLevel.WARNING);
            }
            finally
            {
                item.Ref?.Invoke(false);
            }
        }
        async void OnDeleted(object sender, Selector.Item item)
        {
            MenuItemWord wordItem = BindingContext as MenuItemWord;
            MenuItemWord.WordDisplay selected = item as MenuItemWord.WordDisplay;
            // Does nothing when no entry is selected.
            if (wordItem.Selected == null) return;
            wordItem.Items.Remove(selected);
            await (await (await PathManager.GetWriteFolder()
                .GetFolder(ResourceManager.Instance.GetString("FolderWord"), false))
                .GetFile(Path.GetFileName(selected.FileName), false))
                .Delete();
            // After the entry is removed and its file deleted, whichever entry is now first
            // becomes selected.
            wordItem.Selected = wordItem.Items.First() as MenuItemWord.WordDisplay;
        }
    }
}
