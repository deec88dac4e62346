/*
 * Provides the WPF editor page for one input method: general fields, a list of languages, a key
 * filter plugin, an input filter plugin and a key array that edits the key map. Init and Load fill
 * InputMethodSource, either with defaults for a new input method or from disk. OnLoaded then runs
 * once to load the plugin lists, select the filters and a keyboard, and build the key map. Edits
 * set one of two modified flags, which drive the tab's " *" marker and the enabled state of the
 * commands. Save writes to a ".tmp" file on a background task and then replaces the target file.
 * End asks whether to save, and restores the loaded name and author when the edits are discarded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using com.garvilin.Common.IO;
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.input;
using Microsoft.Win32;
using File = com.garvilin.Common.IO.File;
using SmartListView = com.garvilin.Common.UI.WPF.SmartListView;
using InputMethod = com.garvilin.WeatherTyping.model.input.InputMethod;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    public partial class PageIMEEdit : PageContent
    {
        /// <summary>
        /// Row object for the language list; OnEdit and OnDeleteLanguage match rows to entries of
        /// InputMethodSource.Language by position.
        /// </summary>
        public class LanguageName : ISmartListItem
        {
            public string Name { get; set; }
            public int Rank { get; set; }
        }

        /// <summary>
        /// Every command registered here has its CanExecute re-queried by UpdateMenu.
        /// </summary>
        List<DelegateCommand> _commands = new List<DelegateCommand>();

        private DelegateCommand _saveCommand = null;
        private DelegateCommand _saveAsCommand = null;
        private DelegateCommand _undoCommand = null;
        private DelegateCommand _redoCommand = null;

        /// <summary>
        /// Two separate flags: _contentModified tracks the page's own fields and lists, while
        /// _keyArrayModified mirrors the key array editor through its OnModifyChanged event.
        /// </summary>
        private bool _contentModified = false;
        private bool _keyArrayModified = false;
        /// <summary>
        /// Name and author as they were when loaded from disk, used to roll back discarded edits;
        /// it stays null for a new input method and after a rollback.
        /// </summary>
        protected InputMethod _orgInputMethod = null;

        public string TabName
        {
            get
            {
                // Example: name "Foo" with unsaved changes gives "Foo *"; a null source gives an
                // empty name.
                string name = InputMethodSource?.Name ?? "";
                if(Modified)
                {
                    name += " *";
                }
                return name;
            }
        }
        /// <summary>
        /// Updates the content flag, notifies bindings of Modified and refreshes the tab header;
        /// the header step is skipped while no tab is attached.
        /// </summary>
        private void SetContentModified(bool modified)
        {
            _contentModified = modified;

            this.ChangeProperty("Modified");
            if (_tab != null)
            {
                _tab.Header = this.TabName;
            }
        }
        /// <summary>
        /// Handler for the key array's OnModifyChanged; also refreshes command states because
        /// Modified feeds CheckSave.
        /// </summary>
        private void SetKeyArrayModified(bool modified)
        {
            _keyArrayModified = modified;

            this.ChangeProperty("Modified");
            _tab.Header = this.TabName;

            this.UpdateMenu();
        }
        public bool Modified
        {
            get
            {
                return _contentModified || _keyArrayModified;
            }
        }

        private InputMethodLocal _inputMethodSource = new InputMethodLocal();
        public InputMethodLocal InputMethodSource
        {
            get { return _inputMethodSource; }
            set {
                _inputMethodSource = value;

                this.ChangeProperty("InputMethodSource");
            }
        }

       /// <summary>
       /// Builds a new list from the factory on each read, so the result is a snapshot.
       /// </summary>
       public List<InputKeyboardImpl> Keyboards { get { return InputKeyboardFactory.InputKeyboards.ToList(); } }
        public IList<string> Modes
        {
            get {
                // With no source or no input filter chosen yet, the mode list binds to an empty
                // list instead of null.
                if( _inputMethodSource == null || _inputMethodSource.InputFilter == null )
                {
                    return new List<string>();
                }
                return _inputMethodSource.InputFilter.SupportedMode;
            }
        }

        public object InputMethodConfig { get; private set; }

        public ObservableCollection<ISmartListItem> LanguageNames { get; set; }
        public ObservableCollection<PluginLoader.TypeInfo> KeyFilters { get; set; }
        public ObservableCollection<PluginLoader.TypeInfo> InputFilters { get; set; }

        public PageIMEEdit()
        {
            InitializeComponent();

            // The page is its own binding source, so the properties below are bound directly from
            // the XAML.
            this.DataContext = this;

            this.KeyFilters = new ObservableCollection<PluginLoader.TypeInfo>();
            this.InputFilters = new ObservableCollection<PluginLoader.TypeInfo>();
        }

        public override async Task Init()
        {
            _orgInputMethod = null;

            // Order of the page operations: save, save as, then the parent's preference command.
            this.Operations.Add(this.SaveCommand);
            this.Operations.Add(this.SaveAsCommand);
            this.Operations.Add(_parent.PreferenceCommand);
            
            WTEditorConfig.Instance.SizeManager.SplitterInit(IMESplitter);
            InitUI();
            _tab.Header = this.TabName;

            // A source without a path is a new input method and gets defaults; one with a path is
            // read from disk.
            if (this.InputMethodSource == null || this.InputMethodSource.Path == null)
            {
                _inputMethodSource.Name = ResourceManager.Instance.GetString("IMENewInputMethod");
                _inputMethodSource.Author = "";
                _inputMethodSource.Version = 1;
                _inputMethodSource.Language = new List<string>();
                _inputMethodSource.KeyFilterName = "com.garvilin.WeatherTyping.plugin.input.KeyFilterDefaultV1";
                _inputMethodSource.InputFilterName = "com.garvilin.WeatherTyping.plugin.input.InputFilterDefaultV1";

                // Example: with a UI culture of "ja-JP", the new input method starts with the
                // single language "ja-JP".
                _inputMethodSource.Language.Add(System.Globalization.CultureInfo.CurrentUICulture.Name);

                this.UpdateMenu();
            }
            else
            {
                await this.Load();
            }

            // LanguageNames is built only after loading so that its rows match Language one to
            // one, in the same order.
            this.LanguageNames = new ObservableCollection<ISmartListItem>();
            for (int i=0; i<_inputMethodSource.Language.Count; i++)
            {
                this.LanguageNames.Add(new LanguageName(){Name = _inputMethodSource.Language[i]});
            }
            _langname.ItemsSource = this.LanguageNames;
        }

        private void InitList(SmartListView view)
        {
            // Gives the first, editable language column a fixed width of 100.
            GridView gv = view.View.View as GridView;
            gv.Columns[0].Width = 100;
        }

        private void InitUI()
        {
            // One editable column bound to LanguageName.Name, limited to 50 characters; edits come
            // back through OnEdit.
            ObservableCollection<SmartListView.ColumnInfo> header = new ObservableCollection<SmartListView.ColumnInfo>()
            { 
                new SmartListView.ColumnInfo(){type=SmartListView.ColumnType.Editable, PropertyName="Name", ContentStyle=Application.Current.FindResource("EditItemStyle") as Style, MaxLength=50},
            };
            _langname.Init(header);
            _langname.InitCallback = this.InitList;
            _langname.EditCallback = this.OnEdit;
            _keyArray.OnModifyChanged += SetKeyArrayModified;
        }

        /// <summary>
        /// Returns false when the user cancels or a save fails, so the caller can keep the page
        /// open.
        /// </summary>
        public override async Task<bool> End()
        {
            if (!await SaveIfModified(false))
            {
                return false;
            }
            return true;
        }

        public override bool IsOpen(PageContent page)
        {
            // A page with no path (a new, unsaved input method) never matches another page.
            if (this.InputMethodSource.Path == null)
            {
                return false;
            }

            PageIMEEdit edit = page as PageIMEEdit;
            // Paths are compared as object references, so two pages match only when they share the
            // same File instance.
            if (edit != null && (object)edit.InputMethodSource.Path == (object)this.InputMethodSource.Path)
            {
                return true;
            }
            return false;
        }

        private bool _initialized = false;
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the page re-enters the visual tree; the setup below runs
            // only the first time.
            if( _initialized )
            {
                return;
            }

            // Filters are set up first because UpdateMode, UpdateKeyboard and UpdateKeyMap read
            // InputFilter and KeyFilter.
            this.InitKeyFilter(_inputMethodSource.KeyFilterName);
            this.InitInputFilter(_inputMethodSource.InputFilterName);

            // Picks the default keyboard by the editor's display language: the "KB106" keyboard
            // when it equals the Japanese language string, otherwise "KB101", both with version 1.
            if (WTEditorConfig.Instance.Language == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
            {
                _keyboard.SelectedValue = InputKeyboardFactory.Find(KnownSignature.GarvilinSystem, ResourceManager.Instance.GetString("KB106"), 1);
            }
            else
            {
                _keyboard.SelectedValue = InputKeyboardFactory.Find(KnownSignature.GarvilinSystem, ResourceManager.Instance.GetString("KB101"), 1);
            }

            // Starts the page unmodified once the setup selections above are done.
            SetContentModified(false);
            UpdateMode();
            UpdateKeyboard();
            await UpdateKeyMap();

            // Set only after the first key map is built, so handlers that check _initialized
            // ignore events raised during setup.
            _initialized = true;
        }

        private void InitKeyFilter(string typeName)
        {
            // キーフィルタプラグインリストの取得
            PluginLoader.TypeInfo find = null;
            // Every available key filter plugin is instantiated and listed; if several share the
            // wanted type name, the last one wins.
            foreach(PluginLoader.TypeInfo info in PluginLoader.GetTypes("com.garvilin.WeatherTyping.plugin.input.IKeyFilter"))
            {
                PluginLoader.TypeInfo plugin = new PluginLoader.TypeInfo()
                {
                    Module = info.Module,
                    Instance = (IKeyFilter)PluginLoader.LoadPlugin(info.Module, info.InterfaceName, info.TypeName, false),
                    TypeName = info.TypeName,
                    Author = info.Author,
                    Version = info.Version,
                    Name = info.Name,
                    InterfaceName = info.InterfaceName
                };
                this.KeyFilters.Add(plugin);

                if (info.TypeName == typeName)
                {
                    find = plugin;
                }
            }

            // When no plugin matches the stored type name, nothing is selected and the source
            // keeps its previous key filter.
            if (find != null)
            {
                _keyfilter.SelectedValue = find;
                _inputMethodSource.KeyFilter = (IKeyFilter)find.Instance;
                _inputMethodSource.KeyFilter.InputMethodInfo(_inputMethodSource.Author, _inputMethodSource.Name, _inputMethodSource.Version);
                _inputMethodSource.KeyFilterName = find.TypeName;
                // Here the recorded key filter author is the input method's author, not the
                // plugin's author as in OnKeyFilterChanged.
                _inputMethodSource.KeyFilterAuthor = _inputMethodSource.Author;
                _inputMethodSource.KeyFilterModule = Path.GetFileNameWithoutExtension(find.Module);
            }
        }

        private void InitInputFilter(string typeName)
        {
            // インプットフィルタプラグインリストの取得
            PluginLoader.TypeInfo find = null;
            foreach (PluginLoader.TypeInfo info in PluginLoader.GetTypes("com.garvilin.WeatherTyping.plugin.input.IInputFilter"))
            {
                PluginLoader.TypeInfo plugin = new PluginLoader.TypeInfo()
                {
                    Module = info.Module,
                    Instance = (IInputFilter)PluginLoader.LoadPlugin(info.Module, info.InterfaceName, info.TypeName, false),
                    TypeName = info.TypeName,
                    Author = info.Author,
                    Version = info.Version,
                    Name = info.Name,
                    InterfaceName = info.InterfaceName
                };
                this.InputFilters.Add(plugin);

                if (info.TypeName == typeName)
                {
                    find = plugin;
                }
            }

            if (find != null)
            {
                _inputfilter.SelectedValue = find;
                _inputMethodSource.InputFilter = (IInputFilter)find.Instance;
                // Key maps stored with the input method are handed to the new plugin instance
                // before InitKeyMap runs; when the source has none, the instance keeps its own.
                if( _inputMethodSource.InputFilterKeyMaps != null )
                {
                    _inputMethodSource.InputFilter.KeyMaps = _inputMethodSource.InputFilterKeyMaps;
                }
                _inputMethodSource.InputFilter.InputMethodInfo(_inputMethodSource.Author, _inputMethodSource.Name, _inputMethodSource.Version);
                _inputMethodSource.InputFilterName = find.TypeName;
                _inputMethodSource.InputFilterAuthor = _inputMethodSource.Author;
                _inputMethodSource.InputFilterModule = Path.GetFileNameWithoutExtension(find.Module);
                _inputMethodSource.InputFilter.InitKeyMap();
            }
        }

        private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            WTEditorConfig.Instance.SizeManager.SplitterUpdate(IMESplitter);
        }

        /// <summary>
        /// Returns false only when the user cancels or a chosen save fails. Answering No returns
        /// true without saving. Example: modified page, user picks No: result stays true, saved
        /// stays false, and the rollback below runs.
        /// </summary>
        private async Task<bool> SaveIfModified(bool newfile)
        {
            bool result = true;

            bool saved = false;
            if( this.Modified )
            {
                MessageBoxResult res = MessageBox.Show(ResourceManager.Instance.GetString("SaveConfirm"), ResourceManager.Instance.GetString("Title"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res != MessageBoxResult.Cancel)
                {
                    if (res == MessageBoxResult.Yes)
                    {
                        // newfile is false, so the save dialog appears only when the input method
                        // has no path yet.
                        if (await Save(newfile))
                        {
                            saved = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }

            // When the page closes without saving, the name and author kept at load time are restored and the
            // source is marked not loaded. That way the next open reads the content from disk
            // again instead of reusing the edits that were discarded here.
            if (!saved && result && _orgInputMethod != null )
            {
                InputMethodSource.IsLoaded = false;
                InputMethodSource.Name = _orgInputMethod.Name;
                InputMethodSource.Author = _orgInputMethod.Author;
                _orgInputMethod = null;
            }
            return result;
        }

        private async Task<bool> Load()
        {
            try
            {
                // LoadContent fills InputMethodSource in place; the name and author are copied
                // afterwards, so the snapshot holds the values read from disk.
                await InputMethodFactory.LoadContent(InputMethodSource);

                _orgInputMethod = new InputMethodLocal();
                _orgInputMethod.Name = InputMethodSource.Name;
                _orgInputMethod.Author = InputMethodSource.Author;

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        #region SaveCommand
        /// <summary>
        /// 上書き保存コマンドの取得
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if( _saveCommand == null )
                {
                    // Created on first read and registered in _commands so UpdateMenu refreshes
                    // it.
                    _saveCommand = new DelegateCommand(this.ExecuteSaveAsync, this.CanExecuteSave)
                    {
                        Name = ResourceManager.Instance.GetString("Save"),
                    };
                    _commands.Add(_saveCommand);
                }
                return _saveCommand;
            }
        }

        // 上書き保存コマンドの実行
        private async void ExecuteSaveAsync(object parameter)
        {
            // Checked again here because the command can be executed without the UI first asking
            // CanExecute.
            if (!this.CanExecuteSave(null))
            {
                return;
            }
            await this.Save(false);
        }

        // 上書き保存コマンドの実行可能判定
        public bool CanExecuteSave(object parameter)
        {
            return CheckSave(true);
        }
        #endregion

        #region SaveAsCommand
        /// <summary>
        /// 名前を付けて保存コマンドの取得
        /// </summary>
        public DelegateCommand SaveAsCommand
        {
            get
            {
                if (_saveAsCommand == null)
                {
                    _saveAsCommand = new DelegateCommand(this.ExecuteSaveAs, this.CanExecuteSaveAs)
                    {
                        Name = ResourceManager.Instance.GetString("SaveAs"),
                    };
                    _commands.Add(_saveAsCommand);
                }
                return _saveAsCommand;
            }
        }

        // 名前を付けて保存コマンドの実行
        private async void ExecuteSaveAs(object parameter)
        {
            if (!this.CanExecuteSaveAs(null))
            {
                return;
            }
            await this.Save(true);
        }

        // 名前を付けて保存コマンドの実行可能判定
        public bool CanExecuteSaveAs(object parameter)
        {
            return CheckSave(false);
        }
        
        /// <summary>
        /// overwrite is true for Save and false for Save As, so Save As stays available on an
        /// unmodified page. Checks run in order and the first failure sets Error. Example: name
        /// "a:b" gives ErrorNameChar; languages "ja-JP" and "en,US" give ErrorLanguageChar.
        /// </summary>
        private bool CheckSave(bool overwrite)
        {
            if( overwrite && !Modified )
            {
                // An unmodified page disables Save without showing an error.
                Error = "";
                return false;
            }

            // 入力チェック
            if (this.InputMethodSource.Name.Equals(string.Empty))
            {
                Error = ResourceManager.Instance.GetString("ErrorName");
                return false;
            }
            if( InputMethodSource.Name.Contains(':') )
            {
                Error = ResourceManager.Instance.GetString("ErrorNameChar");
                return false;
            }
            if (this.InputMethodSource.Author.Equals(string.Empty))
            {
                Error = ResourceManager.Instance.GetString("ErrorAuthor");
                return false;
            }
            // The version is checked through the text box because an empty box is the only way to
            // tell that no version was entered.
            if( _inputMethodVersion.Text == "" )
            {
                Error = ResourceManager.Instance.GetString("ErrorVersion");
                return false;
            }
            if (this.InputMethodSource.Author.Contains(':'))
            {
                Error = ResourceManager.Instance.GetString("ErrorAuthorChar");
                return false;
            }
            // An empty entry added by OnAddLanguage still counts here, so this only catches a list
            // with no entries at all.
            if (InputMethodSource.Language.Count() == 0)
            {
                Error = ResourceManager.Instance.GetString("ErrorLanguage");
                return false;
            }
            if (InputMethodSource.Language.Where(x => x.Contains(',')).Count() > 0)
            {
                Error = ResourceManager.Instance.GetString("ErrorLanguageChar");
                return false;
            }

            Error = "";
            return true;
        }
        #endregion

        /// <summary>
        /// Picks the target file, checks the signing key, writes to "&lt;target&gt;.tmp" and then
        /// replaces the target with it. Returns false when the dialog is cancelled or any step
        /// throws; the error message is shown to the user.
        /// </summary>
        private async Task<bool> Save(bool newfile)
        {
            string fileName = "";

            // 保存ファイル名の取得
            if (newfile || this.InputMethodSource.Path == null)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = ResourceManager.Instance.GetString("IMEFileFilter");
                // The dialog starts in the input method folder under the writable data path and
                // proposes the current file name when there is one.
                dlg.InitialDirectory = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"));
                if( InputMethodSource.Path != null )
                {
                    dlg.FileName = Path.GetFileName(InputMethodSource.Path.Name);
                }
                bool? res = dlg.ShowDialog();
                if (res == null || !res.Value)
                {
                    return false;
                }
                fileName = dlg.FileName;
            }
            else
            {
                try
                {
                    // Example: a path "foo" with no extension becomes "foo." plus the
                    // InputMethodExt resource, and that becomes the target file.
                    if (Path.GetExtension(this.InputMethodSource.Path.Name).Equals(string.Empty))
                    {
                        this.InputMethodSource.Path = new File(this.InputMethodSource.Path.Name + "." + ResourceManager.Instance.GetString("InputMethodExt"));
                    }
                    fileName = this.InputMethodSource.Path.Name;
                }
                catch (Exception)
                {
                    MessageBox.Show(ResourceManager.Instance.GetString("ErrorInputMethodSave"));
                    return false;
                }
            }


            // 保存処理
            try
            {
                Signature exsignature = KnownSignature.GetPublicKey(_inputMethodSource.Author);
                // Saving stops when a public key is already registered for this author and it
                // differs from the public key taken from the local signing key.
                if( exsignature != null && KeyManager.Instance.SignatureInfo.ExtractPublicKey() != exsignature.ExtractPublicKey() )
                {
                    // 秘密鍵から生成された公開鍵と登録済みの公開鍵が異なる
                    throw new Exception(ResourceManager.Instance.GetString("ErrorSignature"));
                }

                // Writes pending key array edits into the input method and reinitialises the
                // filter's key map before the content is written.
                this._keyArray.UpdateInputMethod();
                _inputMethodSource.InputFilter.InitKeyMap();

                File fileTmp = File.Create(fileName + ".tmp");

                InputMethodLocalWriter writer = new InputMethodLocalWriter(fileTmp);

                // The key manager's name is set to the author before the writer signs the content
                // with its SignatureInfo.
                KeyManager.Instance.Name = _inputMethodSource.Author;

                MainWindow.Instance.ShowProgress(ResourceManager.Instance.GetString("IMESaving"));
                // Task<Task> wraps the async writer so it runs off the UI thread; Unwrap waits for
                // the inner async write itself to finish, not only for it to start.
                Task<Task> proctask = new Task<Task>(async () =>
                {
                    await writer.Write(_inputMethodSource, KeyManager.Instance.SignatureInfo);
                    return;
                });

                proctask.Start();
                try
                {
                    await proctask.Unwrap();
                }
                finally
                {
                    MainWindow.Instance.HideProgress();
                }

                _keyArray.ClearUndo();

                // コンテンツ更新
                this.SetContentModified(false);
                this.UpdateMenu();

                // ファイル保存
                File fileDst = new File( fileName );
                // The old file is deleted before the rename, so the target name is free for the
                // temporary file.
                if( fileDst.IsExist() )
                {
                    await fileDst.Delete();
                }
                await fileTmp.Rename(fileName);
                await PageMain.Instance().Update();

                // Stored after the rename, so a later plain Save goes to this file without asking
                // again.
                this.InputMethodSource.Path = new File(fileName);

                // 重みが未設定のキーを表示
                List<string> nodefault = new List<string>();
                // After a successful save, the user is told which Weight keys have no value.
                // Example: keys "a" and "b" with null weights are listed as "a, b".
                foreach (KeyValuePair<string, double?> pair in _inputMethodSource.Weight)
                {
                    if (pair.Value == null)
                    {
                        nodefault.Add(pair.Key);
                    }
                }
                if (nodefault.Count() > 0)
                {
                    MessageBox.Show(string.Format(ResourceManager.Instance.GetString("ErrorIMWeight"), string.Join(", ", nodefault)));
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show( e.Message );
                return false;
            }
        }

        private void UpdateMenu()
        {
            // Makes WPF re-query CanExecute for each registered command, for example after
            // Modified or the input fields change.
            foreach (DelegateCommand cmd in _commands)
            {
                cmd.RaiseCanExecuteChanged();
            }
        }

        // 値変更
        private void OnChangeText(object sender, TextChangedEventArgs e)
        {
            SetContentModified(true);

            UpdateMenu();
        }
        // 使用言語追加
        private void OnAddLanguage(object sender, RoutedEventArgs e)
        {
            // Adds an empty row and an empty language together so that both lists stay aligned by
            // index.
            LanguageNames.Add(new LanguageName());
            _inputMethodSource.Language.Add("");

            SetContentModified(true);
        }

        // 使用言語削除
        private void OnDeleteLanguage(object sender, RoutedEventArgs e)
        {
            // Selected rows are copied first because removing rows from LanguageNames changes
            // SelectedItems while it is being enumerated.
            List<LanguageName> deleteItems = new List<LanguageName>();
            foreach(LanguageName item in _langname.SelectedItems)
            {
                deleteItems.Add(item);
            }

            foreach(LanguageName item in deleteItems)
            {
                // The index is looked up again for each row, since each removal shifts the entries
                // after it; the same index is then removed from Language.
                int index = LanguageNames.IndexOf(item);
                LanguageNames.RemoveAt(index);
                _inputMethodSource.Language.RemoveAt(index);
            }

            SetContentModified(true);
        }

        private void OnEdit(ISmartListItem item, string name, string oldItem, string newItem)
        {
            // A row's position in LanguageNames is its position in Language, so the edit is
            // written to the same index.
            int index = this.LanguageNames.IndexOf(item);
            _inputMethodSource.Language[index] = newItem;

            this.SetContentModified(true);
            this.UpdateMenu();
        }
       
        // キーフィルタ選択変更
        private async void OnKeyFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1)
            {
                // 未選択
                return;
            }

            PluginLoader.TypeInfo info = e.AddedItems[0] as PluginLoader.TypeInfo;
            if (info == null)
            {
                // 未選択
                return;
            }

            // Skips the change when the current key filter already has the same author, name and
            // version and all three stored names are set, so selecting the current filter again
            // does not mark the page modified.
            if (_inputMethodSource.KeyFilter != null && _inputMethodSource.KeyFilter.Author == info.Author &&
                _inputMethodSource.KeyFilter.Name == info.Name && _inputMethodSource.KeyFilter.Version == info.Version
                && _inputMethodSource.KeyFilterName != null && _inputMethodSource.KeyFilterAuthor != null &&_inputMethodSource.KeyFilterModule != null )
            {
                return;
            }

            PluginLoader.AssemblyInfo assembly = PluginLoader.GetAssembly(info.TypeName);
            _inputMethodSource.KeyFilter = (IKeyFilter)info.Instance;
            _inputMethodSource.KeyFilter.InputMethodInfo(_inputMethodSource.Author, _inputMethodSource.Name, _inputMethodSource.Version);
            _inputMethodSource.KeyFilterName = info.TypeName;
            _inputMethodSource.KeyFilterAuthor = info.Author;
            // The module name is the assembly file name without its extension.
            _inputMethodSource.KeyFilterModule = Path.GetFileNameWithoutExtension(assembly.ModuleName);

            // Marked modified before the map is rebuilt, because UpdateKeyMap reads the key filter
            // chosen here.
            this.SetContentModified(true);

            await this.UpdateKeyMap();
        }

        // 入力フィルタ選択変更
        private async void OnInputFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1)
            {
                // 未選択
                return;
            }

            PluginLoader.TypeInfo info = e.AddedItems[0] as PluginLoader.TypeInfo;
            if (info == null)
            {
                // 未選択
                return;
            }

            // Same check as for the key filter: selecting the current input filter again changes
            // nothing.
            if (_inputMethodSource.InputFilter != null && _inputMethodSource.InputFilter.Author == info.Author &&
                _inputMethodSource.InputFilter.Name == info.Name && _inputMethodSource.InputFilter.Version == info.Version
                && _inputMethodSource.InputFilterName != null && _inputMethodSource.InputFilterAuthor != null && _inputMethodSource.InputFilterModule != null )
            {
                return;
            }

            PluginLoader.AssemblyInfo assembly = PluginLoader.GetAssembly(info.TypeName);
            _inputMethodSource.InputFilter = (IInputFilter)info.Instance;
            _inputMethodSource.InputFilter.InputMethodInfo(_inputMethodSource.Author, _inputMethodSource.Name, _inputMethodSource.Version);
            _inputMethodSource.InputFilterName = info.TypeName;
            _inputMethodSource.InputFilterAuthor = info.Author;
            _inputMethodSource.InputFilterModule = Path.GetFileNameWithoutExtension(assembly.ModuleName);
            // The input filter decides the modes and keyboards, so its key map is reset and the
            // dependent lists are refreshed below.
            _inputMethodSource.InputFilter.InitKeyMap();

            // キー表示と一致させるために２回実行
            if (this._initialized)
            {
                // _initialized is cleared during the refresh so that OnPlaneChanged, which returns
                // early while it is false, does nothing if the refresh triggers it; it is set
                // again once the map is rebuilt.
                this._initialized = false;
                this.UpdateMode();
                this.UpdateKeyboard();
                await this.UpdateKeyMap();
                this._initialized = true;
            }
           
            this.SetContentModified(true);
        }
        // パレット変更
        private async void OnPlaneChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored during first setup and while an input filter change is being refreshed.
            if (!this._initialized)
            {
                return;
            }
            // Writes the key array's current state into the input method before the map is rebuilt
            // for the new selection.
            this._keyArray.UpdateInputMethod();
            await this.UpdateKeyMap();
        }

        // 入力フィルタに依存する物の更新
        private void UpdateMode()
        {
            // Notifies bindings so the mode list reloads from the new input filter's
            // SupportedMode, then selects its first entry.
            this.ChangeProperty("Modes");
            _mode.SelectedIndex = 0;
        }
        private void UpdateKeyboard()
        {
            CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(_keyboard.ItemsSource);
            if (cv != null)
            {
                // Shows only keyboards that exactly one of the input filter's SupportedKeyboard
                // entries resolves to; entries are resolved by author, name and version and
                // compared as object references.
                cv.Filter = x => _inputMethodSource.InputFilter.SupportedKeyboard.Count(y => (InputKeyboardImpl)x == InputKeyboardFactory.Find(y.Author, y.Name, y.Version)) == 1;
            }
            // Selects the first keyboard in factory order that passes the same test as the filter
            // above.
            _keyboard.SelectedItem = this.Keyboards.First(x => _inputMethodSource.InputFilter.SupportedKeyboard.Count(y => x == InputKeyboardFactory.Find(y.Author, y.Name, y.Version)) == 1 );
        }

        private async Task UpdateKeyMap()
        {
            // Pending key array edits are folded into the content flag, so Modified stays true
            // after the key array's own flag is reset.
            if (_keyArrayModified)
            {
                // 編集中状態のまま、キーマップやパレットを変更した時の対策として、ここでコンテンツ変更に設定
                _contentModified = true;
            }

            // The map is built only when both a keyboard and a mode are selected; otherwise the
            // key array keeps its current map.
            if (this._keyArray != null && this._inputMethodSource != null && this._keyboard.SelectedItem != null && this._mode.SelectedValue != null)
            {
                await this._keyArray.CreateMap(this._inputMethodSource.KeyFilter, this._inputMethodSource.InputFilter, (InputKeyboardImpl)this._keyboard.SelectedItem, (string)this._mode.SelectedValue, true);
            }
        }

        #region UndoCommand
        /// <summary>
        /// 取り消しコマンドの取得
        /// </summary>
        public DelegateCommand UndoCommand
        {
            get
            {
                // Created on first read; UpdateMenu refreshes it after it is added to _commands,
                // and it forwards to the key array's own undo.
                if (_undoCommand == null)
                {
                    _undoCommand = new DelegateCommand(this.ExecuteUndo, this.CanExecuteUndo);
                }
                _commands.Add(_undoCommand);
                return _undoCommand;
            }
        }

        // 取り消しコマンドの実行
        private void ExecuteUndo(object parameter)
        {
            _keyArray.UndoCommand.Execute(null);
            return;
        }

        // 取り消しコマンドの実行可能判定
        public bool CanExecuteUndo(object parameter)
        {
            // Enabled exactly when the key array's undo command can run.
            return _keyArray.UndoCommand.CanExecute(null);
        }
        #endregion

        #region RedoCommand
        /// <summary>
        /// やり直しコマンドの取得
        /// </summary>
        public DelegateCommand RedoCommand
        {
            get
            {
                if (_redoCommand == null)
                {
                    // Created on first read and, like Undo, forwards to the key array's command.
                    _redoCommand = new DelegateCommand(this.ExecuteRedo, this.CanExecuteRedo);
                }
                _commands.Add(_redoCommand);
                return _redoCommand;
            }
        }

        // やり直しコマンドの実行
        private void ExecuteRedo(object parameter)
        {
            _keyArray.RedoCommand.Execute(null);
            return;
        }

        // やり直しコマンドの実行可能判定
        public bool CanExecuteRedo(object parameter)
        {
            // Enabled exactly when the key array's redo command can run.
            return _keyArray.RedoCommand.CanExecute(null);
        }
        #endregion
    }
}
