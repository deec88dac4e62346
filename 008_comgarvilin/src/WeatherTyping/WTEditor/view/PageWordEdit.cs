/*
 * Edits one word list. Init either loads the list from its path or starts a new one, and only then
 * subscribes to the list's property changes, so loading and the first control selections do not
 * count as edits. SetModified is the single switch for unsaved state: it rewrites the tab header
 * and makes both save commands re-run CheckSave. Save writes through a temporary file, records the
 * saved name and author, and refreshes the main page. End goes through SaveIfModified, which asks
 * before closing and, unless it saved, puts the name and author back to the last read or saved
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.word;
using Microsoft.Win32;
using File = com.garvilin.Common.IO.File;
using SmartListView = com.garvilin.Common.UI.WPF.SmartListView;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// Edits a word list: its name, author, language and memo, and the words of the selected part
    /// in the list "Word" (display, reading). Saving signs the list with the local key, as the
    /// input method and keyboard pages do.
    /// </summary>
    public partial class PageWordEdit : PageContent
    {
        /// <summary>
        /// The languages offered (PreferenceLanguageJapanese, PreferenceLanguageEnglish), as the
        /// word model stores them.
        /// </summary>
        private static readonly string[] Languages = { "ja-JP", "en-US" };

        /// <summary>
        /// Holds the save commands once their getters have been read, so SetModified can raise
        /// CanExecuteChanged on each and their buttons re-check CheckSave.
        /// </summary>
        private List<DelegateCommand> _commands = new List<DelegateCommand>();
        /// <summary>
        /// Drives the " *" of TabName, whether Save is enabled, and whether SaveIfModified asks
        /// before closing.
        /// </summary>
        private bool _modified = false;
        /// <summary>
        /// The name and author as last read or saved; they stay null for a list never loaded or
        /// saved, and then SaveIfModified restores nothing.
        /// </summary>
        private string _orgName = null;
        private string _orgAuthor = null;

        private WordSourceLocal _wordSource = new WordSourceLocal();
        public WordSourceLocal WordSource
        {
            get { return _wordSource; }
            set
            {
                _wordSource = value;
                // Only raises the change for bindings; OnSourceChanged is attached to the list in
                // Init, not here.
                ChangeProperty("WordSource");
            }
        }

        /// <summary>
        /// Shown as the tab header, with " *" appended while there are unsaved changes.
        /// </summary>
        public string TabName
        {
            get { return (WordSource?.Name ?? "") + (_modified ? " *" : ""); }
        }

        public PageWordEdit()
        {
            InitializeComponent();
            DataContext = this;
        }

        public override async Task Init()
        {
            // Reading SaveCommand and SaveAsCommand here builds them and adds them to _commands,
            // so later SetModified calls reach them.
            Operations.Add(SaveCommand);
            Operations.Add(SaveAsCommand);
            Operations.Add(_parent.PreferenceCommand);
            WTEditorConfig.Instance.SizeManager.SplitterInit(WordSplitter);

            _addWord.Content = ResourceManager.Instance.GetString("WordAdd");
            _deleteWord.Content = ResourceManager.Instance.GetString("WordDelete");
            _language.ItemsSource = new[] { ResourceManager.Instance.GetString("PreferenceLanguageJapanese"), ResourceManager.Instance.GetString("PreferenceLanguageEnglish") };
            Word.Init(new ObservableCollection<SmartListView.ColumnInfo>
            {
                new SmartListView.ColumnInfo { type = SmartListView.ColumnType.Editable, PropertyName = "Kanji", HeaderName = "Display" },
                new SmartListView.ColumnInfo { type = SmartListView.ColumnType.Editable, PropertyName = "Hira", HeaderName = "Reading" },
            });
            // Editing a cell marks the page modified; adding and removing rows are marked in
            // OnAddWord and OnDeleteWord.
            Word.EditCallback = (item, name, oldItem, newItem) => SetModified(true);
            WTEditorConfig.Instance.SizeManager.ColumnInit(Word);

            // A new list has one empty part, in the language of the UI.
            if (WordSource == null || WordSource.Path == null)
            {
                WordSource = new WordSourceLocal();
                // Any UI culture other than ja-JP, for example fr-FR, gives en-US.
                WordSource.Language = CultureInfo.CurrentUICulture.Name == "ja-JP" ? "ja-JP" : "en-US";
                WordSource.Words.Add(new ObservableCollection<ISmartListItem>());
            }
            else
            {
                // On failure Load shows the message and returns false, and Init goes on with
                // whatever the list holds.
                await Load();
                // Raised after loading so the bindings re-read the loaded name, author and parts.
                ChangeProperty("WordSource");
            }

            // A language not in Languages gives -1 and leaves nothing selected. Setting the index
            // runs OnLanguageChanged, which writes the language back before the list is watched.
            _language.SelectedIndex = Array.IndexOf(Languages, WordSource.Language);
            _parts.SelectedIndex = 0;
            // Subscribed after the selections above, so the writes made by their handlers do not
            // flag the list as modified.
            WordSource.PropertyChanged += OnSourceChanged;
            SetModified(false);
        }

        /// <summary>
        /// Reads the words of the list into it and keeps its name and author, so that
        /// SaveIfModified can restore them.
        /// </summary>
        private async Task<bool> Load()
        {
            try
            {
                await new WordSourceFactory().CreateWordSource(new File(WordSource.Path), false, WordSource);
                _orgName = WordSource.Name;
                _orgAuthor = WordSource.Author;
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        public override async Task<bool> End()
        {
            WTEditorConfig.Instance.SizeManager.ColumnUpdate(Word);
            return await SaveIfModified();
        }

        /// <summary>
        /// A list that was never saved has no path and never matches.
        /// </summary>
        public override bool IsOpen(PageContent page)
        {
            PageWordEdit edit = page as PageWordEdit;
            // The comparison ignores case, so C:\Words\a.xml and c:\words\A.XML count as the same
            // file.
            return WordSource.Path != null && edit != null && edit.WordSource != null && string.Compare(edit.WordSource.Path, WordSource.Path, true) == 0;
        }

        private void SetModified(bool modified)
        {
            _modified = modified;
            // Before the page is placed in a tab there is no header to update.
            if (_tab != null)
            {
                _tab.Header = TabName;
            }
            foreach (DelegateCommand command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            SetModified(true);
        }

        /// <summary>
        /// Returns false when the user cancels or the save fails, which keeps the tab open. Unless
        /// this call saved, the name and author go back to the values read.
        /// </summary>
        private async Task<bool> SaveIfModified()
        {
            bool result = true;
            bool saved = false;
            if (_modified)
            {
                // Yes saves, No discards the changes, Cancel keeps the tab open.
                MessageBoxResult confirm = MessageBox.Show(ResourceManager.Instance.GetString("SaveConfirm"), ResourceManager.Instance.GetString("Title"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (confirm == MessageBoxResult.Cancel)
                {
                    result = false;
                }
                else if (confirm == MessageBoxResult.Yes)
                {
                    saved = await Save(false);
                    result = saved;
                }
            }
            // This also runs when nothing was modified, which sets the same values again; after a
            // No it undoes a rename made in this page.
            if (result && !saved && _orgName != null)
            {
                WordSource.Name = _orgName;
                WordSource.Author = _orgAuthor;
            }
            return result;
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // CheckSave(true) serves both as the can-execute test and as a check before
                    // the save itself; Save(false) reuses the list's path when it has one.
                    _saveCommand = new DelegateCommand(async x => { if (CheckSave(true)) await Save(false); }, x => CheckSave(true)) { Name = ResourceManager.Instance.GetString("Save") };
                    _commands.Add(_saveCommand);
                }
                return _saveCommand;
            }
        }

        private DelegateCommand _saveAsCommand;
        public DelegateCommand SaveAsCommand
        {
            get
            {
                if (_saveAsCommand == null)
                {
                    // CheckSave(false) enables Save As even without changes, and Save(true) always
                    // asks for a file.
                    _saveAsCommand = new DelegateCommand(async x => { if (CheckSave(false)) await Save(true); }, x => CheckSave(false)) { Name = ResourceManager.Instance.GetString("SaveAs") };
                    _commands.Add(_saveAsCommand);
                }
                return _saveAsCommand;
            }
        }

        /// <summary>
        /// Save needs unsaved changes and Save As does not; both need a name and an author. Error
        /// shows the first problem.
        /// </summary>
        private bool CheckSave(bool overwrite)
        {
            if (overwrite && !_modified)
            {
                Error = "";
                return false;
            }
            if (string.IsNullOrEmpty(WordSource.Name))
            {
                Error = ResourceManager.Instance.GetString("ErrorName");
                return false;
            }
            if (string.IsNullOrEmpty(WordSource.Author))
            {
                Error = ResourceManager.Instance.GetString("ErrorAuthor");
                return false;
            }
            Error = "";
            return true;
        }

        /// <summary>
        /// Writes the list signed with the local key to a ".tmp" sibling, then puts it in place of
        /// the file. Save As, or a list never saved, asks for the file in the word folder. A save
        /// under an author whose registered key is not the local key is refused.
        /// </summary>
        private async Task<bool> Save(bool newfile)
        {
            string fileName = WordSource.Path;
            if (newfile || fileName == null)
            {
                // The dialog opens in the word folder under the writable path, with the current
                // file name filled in when the list has one.
                SaveFileDialog dialog = new SaveFileDialog { DefaultExt = "xml", InitialDirectory = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord")) };
                if (fileName != null)
                {
                    dialog.FileName = Path.GetFileName(fileName);
                }
                // ShowDialog returns a nullable bool, so a cancel or a closed dialog ends the save
                // and returns false, which keeps the tab open in SaveIfModified.
                if (dialog.ShowDialog() != true)
                {
                    return false;
                }
                fileName = dialog.FileName;
            }

            try
            {
                Signature signaturePub = KnownSignature.GetPublicKey(WordSource.Author);
                // An author with no known key can be saved under the local key; a known author is
                // refused unless both public keys are equal.
                if (signaturePub != null && KeyManager.Instance.SignatureInfo.ExtractPublicKey() != signaturePub.ExtractPublicKey())
                {
                    throw new Exception(ResourceManager.Instance.GetString("ErrorSignature"));
                }

                // For words.xml the signed list first goes to words.xml.tmp, so a failed write
                // leaves the existing file as it was.
                File fileTmp = File.Create(fileName + ".tmp");
                // The local key takes the list's author as its name before it signs the list.
                KeyManager.Instance.Name = WordSource.Author;
                await new WordSourceLocalWriterV2File(fileTmp).Write(WordSource, KeyManager.Instance.SignatureInfo);

                File file = new File(fileName);
                // The old file is deleted first, then the temporary file takes its name.
                if (file.IsExist())
                {
                    await file.Delete();
                }
                await fileTmp.Rename(fileName);
                // With the path set, IsOpen can match this page and a later Save writes to the
                // same file without asking; the name and author saved here become the values
                // SaveIfModified restores.
                WordSource.Path = fileName;
                _orgName = WordSource.Name;
                _orgAuthor = WordSource.Author;
                SetModified(false);
                // Refreshes the main page after the file has been written.
                await PageMain.Instance().Update();
                return true;
            }
            catch (Exception e)
            {
                // Every failure, the signature refusal included, is shown here; _modified keeps
                // its value, so the changes still count as unsaved.
                MessageBox.Show(e.Message);
            }
            return false;
        }

        private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_language.SelectedIndex >= 0)
            {
                // Index 0 stores ja-JP and index 1 stores en-US, matching the order of the labels
                // set in Init.
                WordSource.Language = Languages[_language.SelectedIndex];
            }
        }

        private void OnPartChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not a word collection leaves the list empty.
            Word.ItemsSource = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
        }

        private void OnAddWord(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ISmartListItem> part = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
            if (part == null)
            {
                return;
            }
            // A new word takes the language the list has now.
            Words.Word word = new Words.Word { Language = WordSource.Language };
            part.Add(word);
            // Selects the new row and scrolls to it so its cells can be typed into at once.
            Word.SelectWithScroll(new ISmartListItem[] { word });
            SetModified(true);
        }

        private void OnDeleteWord(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ISmartListItem> part = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
            if (part == null)
            {
                return;
            }
            // The selection is copied first because removing words from the part changes
            // SelectedItems while it is being read.
            foreach (ISmartListItem word in Word.SelectedItems.Cast<ISmartListItem>().ToList())
            {
                part.Remove(word);
            }
            SetModified(true);
        }

        private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            // Stores the splitter position each time its size changes, the counterpart of
            // SplitterInit in Init.
            WTEditorConfig.Instance.SizeManager.SplitterUpdate(WordSplitter);
        }
    }
}
