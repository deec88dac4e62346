/*
 * Editor tab for one keyboard layout. Init either fills a blank layout with a default name, empty
 * author, version 1 and one empty key line, or loads the file at the layout's Path; it then hands
 * the layout to the _keyboard control and listens for that control's modification events. Two
 * dirty flags, one for the text fields and one for the keyboard control, combine into Modified,
 * which drives the " *" suffix on the tab header and the enabled state of the commands in
 * _commands. Save writes to a ".tmp" file beside the target, replaces the target, then asks the
 * main page to refresh its tabs. End offers to save before the tab closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;
using Microsoft.Win32;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// PageKBEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class PageKBEdit : PageContent
    {
        /// <summary>
        /// Each lazily created command adds itself here on the first read of its getter, so
        /// UpdateMenu can re-query all of their CanExecute states at once; a command whose getter
        /// has never been read is not in the list.
        /// </summary>
        private List<DelegateCommand> _commands = new List<DelegateCommand>();

        public string TabName
        {
            get
            {
                // For example, a layout named "Foo" with unsaved changes shows as "Foo *"; a null
                // layout gives "" or " *".
                string tmp = InputKeyboard != null ? InputKeyboard.Name : "";
                if (Modified)
                {
                    tmp += " *";
                }
                return tmp;
            }
        }

        private bool _contentModified = false;
        private bool _keyboardModified = false;

        /// <summary>
        /// Records edits made through the page's text fields; the header is left alone while _tab
        /// is still null.
        /// </summary>
        private void SetContentModified(bool modified)
        {
            _contentModified = modified;
            ChangeProperty("Modified");
            if (_tab != null)
            {
                _tab.Header = TabName;
            }
        }

        /// <summary>
        /// Raised by the keyboard control's OnModifyChanged event and called from Save and
        /// OnLoaded; it writes _tab.Header directly, so _tab must already be set, and it refreshes
        /// the command states.
        /// </summary>
        private void SetKeyboardModified(bool modified)
        {
            _keyboardModified = modified;
            ChangeProperty("Modified");
            _tab.Header = TabName;
            UpdateMenu();
        }

        /// <summary>
        /// True while either source has unsaved changes; a successful save clears both flags.
        /// </summary>
        public bool Modified
        {
            get
            {
                return _contentModified || _keyboardModified;
            }
        }

        /// <summary>
        /// Snapshot of name and author taken right after a successful Load; it stays null for new
        /// layouts and is reset to null once SaveIfModified has restored it.
        /// </summary>
        protected InputKeyboardImpl _orgInputKeyboard = null;

        /// <summary>
        /// Starts as an empty local layout; a caller can assign a layout with a Path before Init to
        /// edit an existing file.
        /// </summary>
        private InputKeyboardImpl _inputKeyboard = new InputKeyboardLocal();
        public InputKeyboardImpl InputKeyboard
        {
            get { return _inputKeyboard; }
            set
            {
                _inputKeyboard = value;
                ChangeProperty("InputKeyboard");
            }
        }

        public PageKBEdit()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Operations, splitter and header are set up first; the keyboard control receives the
        /// layout only after it has been filled or loaded, and only then is its modification event
        /// subscribed.
        /// </summary>
        public override async System.Threading.Tasks.Task Init()
        {
            _orgInputKeyboard = null;
            Operations.Add(SaveCommand);
            Operations.Add(SaveAsCommand);
            Operations.Add(_parent.PreferenceCommand);
            // スプリッタ再描画
            WTEditorConfig.Instance.SizeManager.SplitterInit(KBSplitter);
            _tab.Header = TabName;

            // NewFileはロード不要
            if (InputKeyboard == null || InputKeyboard.Path == null)
            {
                _inputKeyboard.Name = ResourceManager.Instance.GetString("KBNewInputKeyboard");
                _inputKeyboard.Author = "";
                _inputKeyboard.Version = 1;
                _inputKeyboard.KeyLines = new List<InputKeyboardImpl.KeyLine>()
                {
                    new InputKeyboardImpl.KeyLine()
                    {
                        KeyTops = new List<InputKeyboardImpl.KeyTop>(),
                    },
                };

                // Refreshes the command states that depend on the freshly filled layout.
                UpdateMenu();
            }
            else
            {
                await Load();
            }
            // The control edits the same layout object that Save later writes.
            _keyboard.Init(InputKeyboard);
            _keyboard.OnModifyChanged += SetKeyboardModified;
            await System.Threading.Tasks.Task.FromResult<object>(null);
        }

        /// <summary>
        /// Returns false, which keeps the tab open, when the user cancels the save prompt or the
        /// chosen save fails.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> End()
        {
            if (!await SaveIfModified(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches only another PageKBEdit whose layout Path compares equal with ==; layouts with a
        /// null Path never match, so each new layout gets its own tab.
        /// </summary>
        public override bool IsOpen(PageContent page)
        {
            if (InputKeyboard.Path == null)
            {
                return false;
            }
            PageKBEdit tmp = page as PageKBEdit;
            if (tmp != null && tmp.InputKeyboard.Path == InputKeyboard.Path)
            {
                return true;
            }
            return false;
        }

        private bool _initialized = false;
        /// <summary>
        /// WPF can raise Loaded more than once for the same page; the flag makes the reset to an
        /// unmodified state happen only the first time.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_initialized)
            {
                return;
            }

            SetContentModified(false);
            SetKeyboardModified(false);

            _initialized = true;
        }

        private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            // Stores the splitter position whenever its size changes.
            WTEditorConfig.Instance.SizeManager.SplitterUpdate(KBSplitter);
        }

        /// <summary>
        /// On the prompt, Yes saves (newfile selects Save As behaviour), No keeps result true
        /// without saving, and Cancel or a failed save returns false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SaveIfModified(bool newfile)
        {
            bool result = true;
            bool saved = false;
            if (Modified)
            {
                var confirm = MessageBox.Show(ResourceManager.Instance.GetString("SaveConfirm"), ResourceManager.Instance.GetString("Title"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (confirm != MessageBoxResult.Cancel)
                {
                    if (confirm == MessageBoxResult.Yes)
                    {
                        if (!await Save(newfile))
                        {
                            result = false;
                        }
                        else
                        {
                            saved = true;
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            // When the tab closes without this call saving, name and author go back to the values
            // captured in Load and IsLoaded is cleared. New layouts never set _orgInputKeyboard, so
            // nothing is restored for them.
            if (result && !saved && _orgInputKeyboard != null)
            {
                InputKeyboard.IsLoaded = false;
                InputKeyboard.Name = _orgInputKeyboard.Name;
                InputKeyboard.Author = _orgInputKeyboard.Author;
                _orgInputKeyboard = null;
            }
            return result;
        }

        /// <summary>
        /// Fills InputKeyboard from its Path and snapshots name and author; on any exception it
        /// shows the message and returns false without taking a snapshot.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> Load()
        {
            try
            {
                await InputKeyboardFactory.LoadContent(InputKeyboard);
                _orgInputKeyboard = new InputKeyboardLocal();
                _orgInputKeyboard.Name = InputKeyboard.Name;
                _orgInputKeyboard.Author = InputKeyboard.Author;
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return false;
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(ExecuteSave, CanExecuteSave) { Name = ResourceManager.Instance.GetString("Save") };
                    _commands.Add(_saveCommand);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Validation is repeated here, so this path never writes a layout that CheckSave rejects.
        /// </summary>
        private async void ExecuteSave(object parameter)
        {
            if (!CanExecuteSave(null))
            {
                return;
            }
            await Save(false);
        }

        public bool CanExecuteSave(object parameter)
        {
            return CheckSave(true);
        }

        private DelegateCommand _saveAsCommand;
        public DelegateCommand SaveAsCommand
        {
            get
            {
                if (_saveAsCommand == null)
                {
                    _saveAsCommand = new DelegateCommand(ExecuteSaveAs, CanExecuteSaveAs) { Name = ResourceManager.Instance.GetString("SaveAs") };
                    _commands.Add(_saveAsCommand);
                }
                return _saveAsCommand;
            }
        }

        private async void ExecuteSaveAs(object parameter)
        {
            if (!CanExecuteSaveAs(null))
            {
                return;
            }
            await Save(true);
        }

        public bool CanExecuteSaveAs(object parameter)
        {
            return CheckSave(false);
        }

        /// <summary>
        /// Sets Error, which the main page shows for the selected tab, and returns whether saving
        /// is allowed. Overwriting also requires unsaved changes, while Save As works on an
        /// unchanged layout. The first failing check wins: an empty name with an empty author
        /// reports ErrorName, and author "a:b" with an empty version box reports ErrorVersion
        /// before the colon in the author is checked.
        /// </summary>
        private bool CheckSave(bool overwrite)
        {
            if (overwrite && !Modified)
            {
                Error = "";
                return false;
            }

            if (InputKeyboard.Name.Equals(String.Empty))
            {
                Error = ResourceManager.Instance.GetString("ErrorName");
                return false;
            }
            if (InputKeyboard.Name.Contains(':'))
            {
                Error = ResourceManager.Instance.GetString("ErrorNameChar");
                return false;
            }
            if (InputKeyboard.Author.Equals(String.Empty))
            {
                Error = ResourceManager.Instance.GetString("ErrorAuthor");
                return false;
            }
            // The version is checked through the text box's text, not the Version property.
            if (_inputKeyboardVersion.Text == "")
            {
                Error = ResourceManager.Instance.GetString("ErrorVersion");
                return false;
            }
            if (InputKeyboard.Author.Contains(':'))
            {
                Error = ResourceManager.Instance.GetString("ErrorAuthorChar");
                return false;
            }
            Error = "";
            return true;
        }

        private async System.Threading.Tasks.Task<bool> Save(bool newfile)
        {
            string fileName = "";

            // A dialog is shown for Save As and for layouts that have never been saved; cancelling
            // returns false with nothing written.
            if (newfile || InputKeyboard.Path == null)
            {
                var dialog = new SaveFileDialog();
                dialog.Filter = ResourceManager.Instance.GetString("KBFileFilter");
                dialog.InitialDirectory = System.IO.Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"));
                // Pre-fills the dialog with the current file name.
                if (InputKeyboard.Path != null)
                {
                    dialog.FileName = System.IO.Path.GetFileName(InputKeyboard.Path.Name);
                }
                var result = dialog.ShowDialog();
                if (result == null || result == false)
                {
                    return false;
                }
                fileName = dialog.FileName;
            }
            else
            {
                try
                {
                    // An existing path without an extension gets "." plus the InputKeyboardExt
                    // resource appended, so "layout" becomes "layout." followed by that extension.
                    if (System.IO.Path.GetExtension(InputKeyboard.Path.Name).Equals(String.Empty))
                    {
                        InputKeyboard.Path = new File(InputKeyboard.Path.Name + "." + ResourceManager.Instance.GetString("InputKeyboardExt"));
                    }
                    fileName = InputKeyboard.Path.Name;
                }
                catch (Exception)
                {
                    MessageBox.Show(ResourceManager.Instance.GetString("ErrorInputKeyboardSave"));
                    return false;
                }
            }

            try
            {
                // When the author name has a known public key, the editor's own key must equal it,
                // or saving stops with ErrorSignature before any file is created.
                Signature signaturePub = KnownSignature.GetPublicKey(_inputKeyboard.Author);
                if (signaturePub != null && KeyManager.Instance.SignatureInfo.ExtractPublicKey() != signaturePub.ExtractPublicKey())
                {
                    throw new Exception(ResourceManager.Instance.GetString("ErrorSignature"));
                }

                // Writing first to the target name plus ".tmp" (for example "a.x" to "a.x.tmp")
                // means the existing file is deleted only after the new content has been fully
                // written.
                File fileTmp = File.Create(fileName + ".tmp");
                InputKeyboardLocalWriter writer = new InputKeyboardLocalWriter(fileTmp);
                // The signing key's name is set to the layout's author before the signed write.
                KeyManager.Instance.Name = _inputKeyboard.Author;
                await writer.Write(_inputKeyboard, KeyManager.Instance.SignatureInfo);
                // The dirty flags are cleared once the write succeeds, before the rename.
                SetContentModified(false);
                SetKeyboardModified(false);
                UpdateMenu();

                File file = new File(fileName);
                if (file.IsExist())
                {
                    await file.Delete();
                }
                await fileTmp.Rename(fileName);
                // Refreshes every open tab so they see the new or changed file.
                await PageMain.Instance().Update();
                // Later saves go to this path without showing a dialog.
                InputKeyboard.Path = new File(fileName);
                // Clearing undo history stops undo from stepping back past the saved content.
                _keyboard.ClearUndo();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Makes bound controls re-query CanExecute for each registered command.
        /// </summary>
        private void UpdateMenu()
        {
            foreach (var command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Any text change marks the page modified and re-enables Save.
        /// </summary>
        private void OnChangeText(object sender, TextChangedEventArgs e)
        {
            SetContentModified(true);
            UpdateMenu();
        }

        private DelegateCommand _undoCommand;
        public DelegateCommand UndoCommand
        {
            get
            {
                if (_undoCommand == null)
                {
                    _undoCommand = new DelegateCommand(ExecuteUndo, CanExecuteUndo);
                    _commands.Add(_undoCommand);
                }
                return _undoCommand;
            }
        }

        /// <summary>
        /// Undo and redo forward to the keyboard control's own commands.
        /// </summary>
        private void ExecuteUndo(object parameter)
        {
            _keyboard.UndoCommand.Execute(null);
        }

        /// <summary>
        /// Mirrors the control's undo state, but bound buttons only see changes when UpdateMenu
        /// raises CanExecuteChanged.
        /// </summary>
        public bool CanExecuteUndo(object parameter)
        {
            return _keyboard.UndoCommand.CanExecute(null);
        }

        private DelegateCommand _redoCommand;
        public DelegateCommand RedoCommand
        {
            get
            {
                if (_redoCommand == null)
                {
                    _redoCommand = new DelegateCommand(ExecuteRedo, CanExecuteRedo);
                    _commands.Add(_redoCommand);
                }
                return _redoCommand;
            }
        }

        private void ExecuteRedo(object parameter)
        {
            _keyboard.RedoCommand.Execute(null);
        }

        public bool CanExecuteRedo(object parameter)
        {
            return _keyboard.RedoCommand.CanExecute(null);
        }
    }
}
