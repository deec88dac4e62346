/*
 * Shows three lists on the summary tab (word sources, input methods and keyboards), each bound to
 * a collection exposed by its factory, with add, edit and delete commands for each list. Add and
 * edit open an editor page through the parent page. Edit is enabled only when exactly one item is
 * selected, and delete when one or more are. Delete asks for confirmation, deletes each selected
 * item's file, then runs the factory's Init again. Any selection change re-evaluates every
 * command's enabled state, and Update reinitialises all three factories in turn.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// ページ
    /// </summary>
    public partial class PageSummary : PageContent
    {
        #region 概要

        /// <summary>単語一覧</summary>
        public ObservableCollection<WordSource> Words
        {
            // Passes the factory's collection straight to the binding; this page never adds to it
            // itself and relies on WordSourceFactory.Init, called after deletes and in Update, to
            // reload it.
            get { return WordSourceFactory.Words; }
        }

        #region 追加
        /// <summary>
        /// 追加
        /// </summary>
        private DelegateCommand _wordAddCommand;

        /// <summary>
        /// 追加コマンド
        /// </summary>
        public DelegateCommand WordAddCommand
        {
            get
            {
                // Built lazily on first read and then cached, so the binding and SelectionChanged
                // both work on one command instance; its label is the localized "WordAdd" resource
                // string.
                if (null == _wordAddCommand)
                {
                    _wordAddCommand = new DelegateCommand(ExecuteWordAdd)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("WordAdd")//"追加"
                    };
                }
                return _wordAddCommand;
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        private async void ExecuteWordAdd(Object parameter)
        {
            // Opens an empty PageWordEdit with no WordSource set, which is what distinguishes
            // adding from editing.
            await _parent.Open(new PageWordEdit());
        }

        #endregion 追加

        #region 編集
        /// <summary>
        /// 編集
        /// </summary>
        private DelegateCommand _wordEditCommand;

        /// <summary>
        /// 編集コマンド
        /// </summary>
        public DelegateCommand WordEditCommand
        {
            get
            {
                if (null == _wordEditCommand)
                {
                    // Supplying CanExecuteWordEdit ties the button's enabled state to the list
                    // selection; it is re-checked whenever SelectionChanged raises
                    // CanExecuteChanged.
                    _wordEditCommand = new DelegateCommand(ExecuteWordEdit, CanExecuteWordEdit)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("WordEdit")//"編集"
                    };
                }
                return _wordEditCommand;
            }
        }

        /// <summary>
        /// 編集
        /// </summary>
        private async void ExecuteWordEdit(Object parameter)
        {
            // The selection is cast with as, so a selected WordSource that is not a
            // WordSourceLocal reaches the editor as a null WordSource. This method also runs from
            // the double-click handler, which does not consult CanExecuteWordEdit.
            await _parent.Open(new PageWordEdit
            {
                WordSource = _wordList.SelectedItem as WordSourceLocal
            });
        }

        /// <summary>
        /// 編集可能判断
        /// </summary>
        public bool CanExecuteWordEdit(Object parameter)
        {
            // Zero selected items leaves nothing to edit, and with two or more SelectedItem would
            // name just one of them, so only a count of exactly 1 enables editing.
            if (1 == _wordList.SelectedItems.Count)
            {
                //１つの場合のみ編集可能
                return true;
            }
            return false;
        }

        #endregion 編集

        #region 削除

        /// <summary>
        /// 削除
        /// </summary>
        private DelegateCommand _wordDeleteCommand;

        /// <summary>
        /// 削除コマンド
        /// </summary>
        public DelegateCommand WordDeleteCommand
        {
            get
            {
                if (null == _wordDeleteCommand)
                {
                    _wordDeleteCommand = new DelegateCommand(ExecuteWordDelete, CanExecuteWordDelete)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("WordDelete")//"削除"
                    };
                }
                return _wordDeleteCommand;
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        private async void ExecuteWordDelete(Object parameter)
        {
            try
            {
                // Blocks on a Yes/No prompt before any file is touched; answering No matches
                // neither branch and leaves the list unchanged.
                MessageBoxResult result = MessageBox.Show(
                Common.Resource.ResourceManager.Instance.GetString("WordDeleteConfirm"),//削除しますか？
                Common.Resource.ResourceManager.Instance.GetString("Title"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Cancel == result)
                {
                    return;
                }
                else if (MessageBoxResult.Yes == result)
                {
                    List<WordSource> tmp = new List<WordSource>();
                    //削除実行
                    foreach (WordSource word in _wordList.SelectedItems)
                    {
                        tmp.Add(word);
                        // Files are deleted one at a time in selection order; if one throws, the
                        // catch skips the remaining items and the reload, so earlier deletions
                        // stay done while the list is not reinitialised.
                        await new Common.IO.File(word.Path).Delete();
                    }
                    // Reinitialises the word sources once, after every selected file has been
                    // deleted, rather than once per item.
                    await WordSourceFactory.Init();
                }
            }
            catch (Exception ex)
            {
                // Every failure in the prompt, the deletions or the reload ends here: the message
                // is logged and a localized error is shown, and nothing is rethrown out of this
                // async void method.
                LogWriter.Instance.Out("ExecuteWordDelete failed: " + ex.Message, LogWriter.LogLevel.ERROR);
                MainWindow.Instance.ShowError(Common.Resource.ResourceManager.Instance.GetString("ErrorDeleteWord")/*単語の削除に失敗しました*/);
            }
        }

        /// <summary>
        /// 削除可能判断
        /// </summary>
        public bool CanExecuteWordDelete(Object parameter)
        {
            // One or more selected items enable delete, because unlike edit it loops over the
            // whole selection.
            if (0 < _wordList.SelectedItems.Count)
            {
                return true;
            }
            return false;
        }

        #endregion 削除

        #endregion 概要

        #region IMEリスト
        /// <summary>input method一覧</summary>
        public ObservableCollection<InputMethod> InputMethods
        {
            // Same pattern as Words: the list binds to the factory's collection, and
            // InputMethodFactory.Init reloads it.
            get { return InputMethodFactory.InputMethods; }
        }

        #region 追加
        /// <summary>
        /// 追加
        /// </summary>
        private DelegateCommand _imeAddCommand;

        /// <summary>
        /// 追加コマンド
        /// </summary>
        public DelegateCommand IMEAddCommand
        {
            get
            {
                if (null == _imeAddCommand)
                {
                    _imeAddCommand = new DelegateCommand(ExecuteIMEAdd)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("IMEAdd")//"追加"
                    };
                }
                return _imeAddCommand;
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        private async void ExecuteIMEAdd(Object parameter)
        {
            // Opens an empty PageIMEEdit for a new input method.
            await _parent.Open(new PageIMEEdit());
        }

        #endregion 追加

        #region 編集
        /// <summary>
        /// 編集
        /// </summary>
        private DelegateCommand _imeEditCommand;

        /// <summary>
        /// 編集コマンド
        /// </summary>
        public DelegateCommand IMEEditCommand
        {
            get
            {
                if (null == _imeEditCommand)
                {
                    _imeEditCommand = new DelegateCommand(ExecuteIMEEdit, CanExecuteIMEEdit)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("IMEEdit")//"編集"
                    };
                }
                return _imeEditCommand;
            }
        }

        /// <summary>
        /// 編集
        /// </summary>
        private async void ExecuteIMEEdit(Object parameter)
        {
            // Only an InputMethodLocal is passed on; any other selected InputMethod gives the
            // editor a null InputMethodSource.
            await _parent.Open(new PageIMEEdit
            {
                //ローカルのファイルパスを設定
                InputMethodSource = _inputMethodList.SelectedItem as InputMethodLocal
            });
        }

        /// <summary>
        /// 編集可能判断
        /// </summary>
        public bool CanExecuteIMEEdit(Object parameter)
        {
            // Exactly one selected input method enables editing, by the same rule as the word
            // list.
            if (1 == _inputMethodList.SelectedItems.Count)
            {
                //１つの場合のみ編集可能
                return true;
            }
            return false;
        }

        #endregion 編集

        #region 削除

        /// <summary>
        /// 削除
        /// </summary>
        private DelegateCommand _imeDeleteCommand;

        /// <summary>
        /// 削除コマンド
        /// </summary>
        public DelegateCommand IMEDeleteCommand
        {
            get
            {
                if (null == _imeDeleteCommand)
                {
                    _imeDeleteCommand = new DelegateCommand(ExecuteIMEDelete, CanExecuteIMEDelete)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("IMEDelete")//"削除"
                    };
                }
                return _imeDeleteCommand;
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        private async void ExecuteIMEDelete(Object parameter)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(
                Common.Resource.ResourceManager.Instance.GetString("IMEDeleteConfirm"),//削除しますか？
                Common.Resource.ResourceManager.Instance.GetString("Title"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Cancel == result)
                {
                    return;
                }
                else if (MessageBoxResult.Yes == result)
                {
                    List<InputMethod> tmp = new List<InputMethod>();
                    //削除実行
                    foreach (InputMethod ime in _inputMethodList.SelectedItems)
                    {
                        tmp.Add(ime);
                        // Each InputMethod supplies its own Path object with a Delete method, so
                        // unlike the word list no Common.IO.File is built from a path here.
                        await ime.Path.Delete();
                    }
                    // Reinitialises the input methods once after all deletions.
                    await InputMethodFactory.Init();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("ExecuteIMEDelete failed: " + ex.Message, LogWriter.LogLevel.ERROR);
                MainWindow.Instance.ShowError(Common.Resource.ResourceManager.Instance.GetString("ErrorDeleteIME"));
            }
        }

        /// <summary>
        /// 削除可能判断
        /// </summary>
        public bool CanExecuteIMEDelete(Object parameter)
        {
            if (0 < _inputMethodList.SelectedItems.Count)
            {
                return true;
            }
            return false;
        }

        #endregion 削除

        #endregion IMEリスト

        #region キーボードリスト
        /// <summary>キーボード一覧</summary>
        public ObservableCollection<InputKeyboardImpl> InputKeyboards
        {
            // Keyboards follow the same pattern, bound to the factory's collection and reloaded by
            // InputKeyboardFactory.Init.
            get { return InputKeyboardFactory.InputKeyboards; }
        }

        #region 追加
        /// <summary>
        /// 追加
        /// </summary>
        private DelegateCommand _kbAddCommand;

        /// <summary>
        /// 追加コマンド
        /// </summary>
        public DelegateCommand KBAddCommand
        {
            get
            {
                if (null == _kbAddCommand)
                {
                    _kbAddCommand = new DelegateCommand(ExecuteKBAdd)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("KBAdd")//"追加"
                    };
                }
                return _kbAddCommand;
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        private async void ExecuteKBAdd(Object parameter)
        {
            // Opens an empty PageKBEdit for a new keyboard.
            await _parent.Open(new PageKBEdit());
        }

        #endregion 追加

        #region 編集
        /// <summary>
        /// 編集
        /// </summary>
        private DelegateCommand _kbEditCommand;

        /// <summary>
        /// 編集コマンド
        /// </summary>
        public DelegateCommand KBEditCommand
        {
            get
            {
                if (null == _kbEditCommand)
                {
                    _kbEditCommand = new DelegateCommand(ExecuteKBEdit, CanExecuteKBEdit)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("KBEdit")//"編集"
                    };
                }
                return _kbEditCommand;
            }
        }

        /// <summary>
        /// 編集
        /// </summary>
        private async void ExecuteKBEdit(Object parameter)
        {
            // The selection is cast to InputKeyboardImpl, the type the list holds, so no narrower
            // local subtype is required.
            await _parent.Open(new PageKBEdit
            {
                //ローカルのファイルパスを設定
                InputKeyboard = _inputKeyboardList.SelectedItem as InputKeyboardImpl
            });
        }

        /// <summary>
        /// 編集可能判断
        /// </summary>
        public bool CanExecuteKBEdit(Object parameter)
        {
            // Exactly one selected keyboard enables editing.
            if (1 == _inputKeyboardList.SelectedItems.Count)
            {
                //１つの場合のみ編集可能
                return true;
            }
            return false;
        }

        #endregion 編集

        #region 削除

        /// <summary>
        /// 削除
        /// </summary>
        private DelegateCommand _kbDeleteCommand;

        /// <summary>
        /// 削除コマンド
        /// </summary>
        public DelegateCommand KBDeleteCommand
        {
            get
            {
                if (null == _kbDeleteCommand)
                {
                    _kbDeleteCommand = new DelegateCommand(ExecuteKBDelete, CanExecuteKBDelete)
                    {
                        Name = Common.Resource.ResourceManager.Instance.GetString("KBDelete")//"削除"
                    };
                }
                return _kbDeleteCommand;
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        private async void ExecuteKBDelete(Object parameter)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(
                Common.Resource.ResourceManager.Instance.GetString("KBDeleteConfirm"),//削除しますか？
                Common.Resource.ResourceManager.Instance.GetString("Title"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Cancel == result)
                {
                    return;
                }
                else if (MessageBoxResult.Yes == result)
                {
                    List<InputKeyboardImpl> tmp = new List<InputKeyboardImpl>();
                    //削除実行
                    foreach (InputKeyboardImpl kb in _inputKeyboardList.SelectedItems)
                    {
                        tmp.Add(kb);
                        // Deleted through the keyboard's own Path object, in selection order, as
                        // with input methods.
                        await kb.Path.Delete();
                    }
                    // Reinitialises the keyboards once after all deletions.
                    await InputKeyboardFactory.Init();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("ExecuteKBDelete failed: " + ex.Message, LogWriter.LogLevel.ERROR);
                MainWindow.Instance.ShowError(Common.Resource.ResourceManager.Instance.GetString("ErrorDeleteKB"));
            }
        }

        /// <summary>
        /// 削除可能判断
        /// </summary>
        public bool CanExecuteKBDelete(Object parameter)
        {
            if (0 < _inputKeyboardList.SelectedItems.Count)
            {
                return true;
            }
            return false;
        }

        #endregion 削除

        #endregion キーボードリスト

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageSummary()
        {
            // Binding the page to itself lets the markup reach Words, InputMethods, InputKeyboards
            // and the command properties directly.
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public async override Task Init()
        {
            // Adds the parent's update and preference commands to this page's Operations, which
            // SelectionChanged also refreshes; _parent must already be set when Init runs.
            this.Operations.Add(_parent.UpdateCommand);
            this.Operations.Add(_parent.PreferenceCommand);

            // Applies the stored splitter layout; OnSplitterUpdate later writes size changes back
            // through the same SizeManager.
            WTEditorConfig.Instance.SizeManager.SplitterInit(this.SummarySplitter);

            _tab.Header = Common.Resource.ResourceManager.Instance.GetString("MenuSummary");//"概要";
            // The summary tab gets a localized header and cannot be closed.
            _tab.Closable = false;

            // Init has no real asynchronous work; awaiting an already completed task satisfies the
            // async override.
            await Task.FromResult((object)null);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public async override Task Update()
        {
            // Runs the three reloads one after another; an exception in one stops the later ones,
            // since nothing here catches it.
            await WordSourceFactory.Init();
            await InputMethodFactory.Init();
            await InputKeyboardFactory.Init();
        }

        /// <summary>
        /// 選択変更
        /// </summary>
        private void SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Refreshes the shared Operations commands first, then all six edit and delete
            // commands, so that every button tracks the current selection counts.
            foreach (DelegateCommand command in this.Operations)
            {
                command.RaiseCanExecuteChanged();
            }
            // Reading these properties builds any command not created yet, so none of them is null
            // here.
            this.WordEditCommand.RaiseCanExecuteChanged();
            this.WordDeleteCommand.RaiseCanExecuteChanged();
            this.IMEEditCommand.RaiseCanExecuteChanged();
            this.IMEDeleteCommand.RaiseCanExecuteChanged();
            this.KBEditCommand.RaiseCanExecuteChanged();
            this.KBDeleteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 単語ダブルクリック
        /// </summary>
        private void OnWordDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click runs edit directly without the CanExecuteWordEdit check; null is fine
            // because the parameter is unused.
            this.ExecuteWordEdit(null);
        }

        /// <summary>
        /// IMEダブルクリック
        /// </summary>
        private void OnIMEDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click runs the input-method edit directly, without the single-selection
            // check.
            this.ExecuteIMEEdit(null);
        }

        /// <summary>
        /// キーボードダブルクリック
        /// </summary>
        private void OnKBDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click runs the keyboard edit directly, without the single-selection check.
            this.ExecuteKBEdit(null);
        }

        /// <summary>
        /// 横サイズ変更
        /// </summary>
        private void OnSplitterUpdate(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Stores the splitter's new size each time the layout's size changes.
            WTEditorConfig.Instance.SizeManager.SplitterUpdate(this.SummarySplitter);
        }
    }
}
