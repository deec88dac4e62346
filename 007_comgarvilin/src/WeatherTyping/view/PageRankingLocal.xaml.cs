/*
 * Shows the locally stored typing score history as a filterable, ranked list and lets the user
 * import scores, delete them, edit their comments, and undo or redo those changes. Items applies
 * the word, input method, name and sort filters to the application's history, and UpdateRank
 * writes a tie-aware rank into each shown item; the word, input method, name and sort setters
 * rerun the ranking, and all five filter setters raise change notifications. AddScore, DeleteScore
 * and ChangeComment change the history, keep replay files in step, push entries on one shared undo
 * stack and write the history back. A deleted score's replay is only renamed with a deletion
 * extension, so undo can rename it back; Cancel removes those renamed files and clears the undo
 * stack. One cached page is handed out by Instance until Reconstruct drops it, and Init must run
 * before ItemsDisplay yields anything.
 */
using com.garvilin.Common;
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.Resource;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageRankingLocal : PageRankingDetail
    {
        /// <summary>
        /// Null until Init sets _initialized and again after Destroy, so the bound list is empty
        /// while the page is inactive; otherwise it is the same sequence as Items.
        /// </summary>
        public IEnumerable<HistoryItem> ItemsDisplay
        {
            get
            {
                if (!_initialized)
                    return null;
                else
                    return Items;
            }
        }
        public IEnumerable<HistoryItem> Items
        {
            get
            {
                //# WPFプラットフォームのためのCustomListViewRendererとの結合
                CustomListViewRenderer.UnSelect(RankingLocal);
                // When the page is inactive or every filter is at the default that Init and
                // Destroy set (all words, all input methods, empty name, total point, descending),
                // the history's Results are returned as they are, with no filtering.
                if (!_initialized || CurrentWord == ResourceManager.Instance.GetString("FilterAll") && CurrentInputMethod == ResourceManager.Instance.GetString("FilterAll") && CurrentName == "" && CurrentSort == ResourceManager.Instance.GetString("FilterSortTotalPoint") && CurrentOrder == ResourceManager.Instance.GetString("FilterOrderDesc"))
                    return WeatherTypingApplication.Instance.GetHistory().Results;
                // Each active filter wraps the query in another Where, so the filters combine with
                // AND; nothing is evaluated until the list or UpdateRank enumerates it.
                IEnumerable<HistoryItem> items = WeatherTypingApplication.Instance.GetHistory().Results;
                if (CurrentWord != ResourceManager.Instance.GetString("FilterAll"))
                    items = items.Where(x => x.WordName == CurrentWord);
                if (CurrentInputMethod != ResourceManager.Instance.GetString("FilterAll"))
                    items = items.Where(x => x.LocalScore.InputMethodName == CurrentInputMethod);
                if (CurrentName != "")
                {
                    // string.Contains is case-sensitive, so typing "ab" keeps a name "xaby" but
                    // not "XABY".
                    items = items.Where(x => x.LocalScore.Name.Contains(CurrentName));
                }
                if (CurrentSort == ResourceManager.Instance.GetString("FilterSortTotalPoint"))
                {
                    // Ascending uses OrderBy, which is stable, so equal points keep their Results
                    // order; descending adds no ordering at all and leaves the order Results
                    // already has.
                    if (CurrentOrder == ResourceManager.Instance.GetString("FilterOrderAsc"))
                        items = items.OrderBy(x => x.LocalScore.TotalPoint);
                    else if (CurrentOrder == ResourceManager.Instance.GetString("FilterOrderDesc"))
                        ;
                }
                else if (CurrentSort == ResourceManager.Instance.GetString("FilterSortDate"))
                {
                    if (CurrentOrder == ResourceManager.Instance.GetString("FilterOrderAsc"))
                        items = items.OrderBy(x => x.Date);
                    else if (CurrentOrder == ResourceManager.Instance.GetString("FilterOrderDesc"))
                        items = items.OrderByDescending(x => x.Date);
                }
                // A sort or order value outside the lists UpdateFilter builds leaves the filtered
                // sequence in Results order.
                return items;
            }
        }

        /// <summary>
        /// Undo history shared by the add, delete and comment paths; OnUndo reads Top and then
        /// Pops, while OnRedo Repushes and then reads Top.
        /// </summary>
        private HistoryStack<EditInfo> _undoInfo = new HistoryStack<EditInfo>();

        enum EditKind
        {
            EditScoreAdd,
            EditScoreDelete,
            EditChangeComment
        }

        /// <summary>
        /// Items holds the scores an add or delete touched, or the single item whose comment
        /// changed; OldComment and NewComment are read only for EditChangeComment.
        /// </summary>
        class EditInfo
        {
            public EditKind Kind { get; set; }
            public List<HistoryItem> Items { get; set; }
            public string OldComment { get; set; }
            public string NewComment { get; set; }
        }

        /// <summary>
        /// Raises a change notification so bound text shows status; Init sets the loading text
        /// while the history cache refreshes and clears it afterwards.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// Drops the cached page so the next Instance call builds a new one; the old page's undo
        /// history and filter state are not carried over.
        /// </summary>
        public static void Reconstruct()
        {
            _instance = null;
        }
        private static PageRankingLocal _instance;
        private bool _initialized;
        private string _directory;
        /// <summary>
        /// Returns the cached page, building it on the first call or after Reconstruct.
        /// </summary>
        public static PageRankingLocal Instance()
        {
            if (_instance == null)
                _instance = new PageRankingLocal();
            return _instance;
        }

        private string _message = "";

        /// <summary>
        /// The word, input method, name and sort setters rerun UpdateRank over the new filter
        /// before notifying, so the No values match the list the binding reads next.
        /// </summary>
        public string CurrentWord { get => _currentWord; set { _currentWord = value; UpdateRank(); OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(ItemsDisplay)); OnPropertyChanged(nameof(CurrentWord)); } }
        public ObservableCollection<string> Words { get; set; }
        private string _currentWord = "";
        public string CurrentInputMethod { get => _currentInputMethod; set { _currentInputMethod = value; UpdateRank(); OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(ItemsDisplay)); OnPropertyChanged(nameof(CurrentInputMethod)); } }
        public ObservableCollection<string> InputMethods { get; set; }
        private string _currentInputMethod = "";
        public string CurrentName { get => _currentName; set { _currentName = value; UpdateRank(); OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(ItemsDisplay)); OnPropertyChanged(nameof(CurrentName)); } }
        private string _currentName = "";
        public string CurrentSort { get => _currentSort; set { _currentSort = value; UpdateRank(); OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(ItemsDisplay)); OnPropertyChanged(nameof(CurrentSort)); } }
        public ObservableCollection<string> SortItems { get; set; }
        private string _currentSort = "";
        /// <summary>
        /// CurrentOrder notifies without calling UpdateRank, so the No values stay those computed
        /// before the order changed.
        /// </summary>
        public string CurrentOrder { get => _currentOrder; set { _currentOrder = value; OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(ItemsDisplay)); OnPropertyChanged(nameof(CurrentOrder)); } }
        public ObservableCollection<string> SortOrders { get; set; }
        private string _currentOrder = "";

        private bool _first = true;

        /// <summary>
        /// The four collections exist before InitializeComponent and the BindingContext assignment,
        /// so bindings to them find live collections.
        /// </summary>
        public PageRankingLocal() : base()
        {
            Words = new ObservableCollection<string>();
            InputMethods = new ObservableCollection<string>();
            SortItems = new ObservableCollection<string>();
            SortOrders = new ObservableCollection<string>();

            InitializeComponent();

            BindingContext = this;
        }
        /// <summary>
        /// _initialized is set first so ItemsDisplay returns the filtered sequence, and
        /// UpdateFilter(true) resets every selector to its default before ranks are computed.
        /// </summary>
        public async Task Init()
        {
            _initialized = true;
            UpdateFilter(true);
            UpdateRank();

            Message = ResourceManager.Instance.GetString("Loading");
            // The cache refresh runs on a thread-pool task; Init completes only after it has
            // finished and Message has been cleared.
            await Task.Run(async () =>
            {
                await WeatherTypingApplication.Instance.GetHistory().UpdateCache();

                Message = "";
            });
        }
        /// <summary>
        /// Init runs now and then once more on the list's first size change after this call,
        /// because OnListSizeChanged unsubscribes itself before calling Init.
        /// </summary>
        public override async Task Init(LayoutConditionManager layoutCondition)
        {
            RankingLocal.SizeChanged += OnListSizeChanged;

            await Init();
        }
        /// <summary>
        /// With the filter panel open, a call only closes it and returns false; otherwise it starts
        /// removing the renamed replay files and returns true without waiting, since DeleteTmp is
        /// async void.
        /// </summary>
        public override async Task<bool> Cancel()
        {
            if (_filter.IsOpen)
            {
                _filter.IsOpen = false;
                return await Task.FromResult(false);
            }
            DeleteTmp();
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Permanently deletes every file in the replay folder that carries the deletion extension,
        /// which are the replays DeleteReplay renamed.
        /// </summary>
        private async void DeleteTmp()
        {
            try
            {
                //一時ファイルの削除
                foreach (var file in await (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false)).GetFiles("*" + ResourceManager.Instance.GetString("ReplayDelExt")))
                {
                    await file.Delete();
                    LogWriter.Instance.Out("PageRankingLocal: del: " + file?.ToString(), LogWriter.LogLevel.DEBUG);
                }

                // The undo stack is cleared only after those files are gone, because entries left
                // on it would refer to replays no longer there to rename back; an IOException
                // skips the clear.
                _undoInfo.Clear();
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + ex.Message, LogWriter.LogLevel.WARN);
            }
        }
        /// <summary>
        /// Removing the handler first means only the first size change reinitialises the page.
        /// </summary>
        private async void OnListSizeChanged(object sender, EventArgs e)
        {
            RankingLocal.SizeChanged -= OnListSizeChanged;

            await Init();
        }

        /// <summary>
        /// Returns at once if the page is already inactive, so a second call does nothing until
        /// Init runs again.
        /// </summary>
        public override void Destroy(LayoutConditionManager layoutCondition)
        {
            LogWriter.Instance.Out("RankingLocal.OnDisappearing", LogWriter.LogLevel.DEBUG);

            if (!_initialized)
                return;
            // Clearing _initialized before the filters are reset makes ItemsDisplay null and makes
            // each setter's UpdateRank walk the unfiltered Results.
            _initialized = false;

            OnPropertyChanged(nameof(ItemsDisplay));

            CustomListViewRenderer.UnSelect(RankingLocal);
            RankingLocal.SelectedItem = null;
            // Restores the same defaults UpdateFilter(true) sets, which are the ones the fast path
            // in Items checks for.
            CurrentWord = ResourceManager.Instance.GetString("FilterAll");
            CurrentInputMethod = ResourceManager.Instance.GetString("FilterAll");
            CurrentName = "";
            CurrentSort = ResourceManager.Instance.GetString("FilterSortTotalPoint");
            CurrentOrder = ResourceManager.Instance.GetString("FilterOrderDesc");
            layoutCondition.RemoveElement(_graphPane);
        }

        /// <summary>
        /// Plays a replay from a user-chosen .wr file; anything other than exactly one picked file
        /// cancels, and the chosen file's folder becomes the starting folder for later pickers.
        /// </summary>
        public override async void OnReplay()
        {
            var files = await DependencyService.Get<IFilePicker>()?.PickFile(false, ResourceManager.Instance.GetString("OpenTitle"), _directory, ResourceManager.Instance.GetString("OpenReplay"), null, new List<string>() { "wr" }, ResourceManager.Instance.GetString("ButtonOpen"));
            if (files == null || files.Count() != 1)
                return;

            if (files.Count() > 0)
                _directory = System.IO.Path.GetDirectoryName(files[0].fileName);

            // Switches to replay mode and opens the rule page with the file and a null check
            // value, then sets up the peer connection to localhost with this player's ID, the same
            // sequence OnClickReplay uses.
            WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.Replay);
            WeatherTypingApplication.Instance.NavigateNext(PageEditRule.Instance());
            PageEditRule.Instance().SetReplay(files[0].fileName, null);
            WeatherTypingApplication.Instance.InitP2P(false);
            WeatherTypingApplication.Instance.StartP2P("localhost", WeatherTypingApplication.Instance.WTClient.PlayerID);
        }
        /// <summary>
        /// Reads a .wt score file into a fresh History with the reader the factory chooses for it,
        /// then adds its results; replays are copied from the replay subfolder of the folder
        /// holding that file.
        /// </summary>
        public override async void OnImport()
        {
            try
            {
                var files = await DependencyService.Get<IFilePicker>()?.PickFile(false, ResourceManager.Instance.GetString("OpenTitle"), _directory, ResourceManager.Instance.GetString("OpenScore"), null, new List<string>() { "wt" }, ResourceManager.Instance.GetString("ButtonOpen"));
                if (files == null || files.Count() != 1)
                    return;

                Folder source = new Folder(Path.GetDirectoryName(files[0].fileName));
                File file = new File(files[0].fileName);
                IHistoryReader reader = await new HistoryReaderFactory().CreateHistoryReader(file);
                History history = new History();
                await reader.Read(history, file);
                // Pushes one undo entry for the scores the import adds, none when it adds none.
                await AddScore(history.Results, true, source);
                // _directory changes only after the import has succeeded; any exception is logged
                // and reported and leaves it as it was.
                if (files.Count() > 0)
                    _directory = Path.GetDirectoryName(files[0].fileName);
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("HistoryReader:Read:" + ex.ToString(), LogWriter.LogLevel.WARN);
                WeatherTypingApplication.Instance.OnError(ex.Message);
            }
        }
        public override void OnFilter()
        {
            _filter.IsOpen = !_filter.IsOpen;
        }

        /// <summary>
        /// _current and _comment hold the item and its comment from when editing started; a
        /// non-null _comment also tells OnKey that an edit is in progress.
        /// </summary>
        HistoryItem _current = null;
        string _comment = null;
        /// <summary>
        /// A null Comment is stored as an empty string, so leaving an empty comment empty pushes no
        /// undo entry.
        /// </summary>
        public void OnEditCommentStart(object sender, EventArgs e)
        {
            _current = (sender as Element)?.BindingContext as HistoryItem;
            if (_current != null)
                _comment = _current.Comment ?? "";
        }
        public void OnEditCommentEnd(object sender, EventArgs e)
        {
            string curr = (sender as Editor).Text;
            if (curr != null && curr.Contains(Environment.NewLine))
            {
                // Line breaks are stripped and written back to the editor, so a comment stays on
                // one line; with Environment.NewLine as "\r\n", "good\r\nrun" becomes "goodrun".
                curr = curr.Replace(Environment.NewLine, "");
                (sender as Editor).Text = curr;
            }
            // An unchanged comment pushes no undo entry. Either way the edit ends here, so OnKey
            // acts on keys again.
            if (_comment != null && _comment != curr)
            {
                OnEdit(_current, "Comment", _comment, curr);
            }
            _current = null;
            _comment = null;
        }

        /// <summary>
        /// Only the "Comment" field is handled and any other name is ignored. ChangeComment gets
        /// edit false here, so it does not assign item.Comment; only undo and redo assign it.
        /// </summary>
        private void OnEdit(HistoryItem item, string name, string oldItem, string newItem)
        {
            switch (name)
            {
                case "Comment":
                    if (oldItem != newItem)
                        ChangeComment(item, oldItem, newItem, true);
                    break;
            }
        }
        /// <summary>
        /// Reverses the top entry: an add is undone by deleting its items, a delete by adding them
        /// back with their replays renamed back, and a comment change by assigning the old comment.
        /// pushundo false keeps these steps from pushing new entries.
        /// </summary>
        public async Task OnUndo()
        {
            if (!_undoInfo.CanPop())
                return;
            var info = _undoInfo.Top();
            _undoInfo.Pop();
            switch (info.Kind)
            {
                case EditKind.EditScoreAdd:
                    await DeleteScore(info.Items, false);
                    break;
                case EditKind.EditScoreDelete:
                    await AddScore(info.Items, false);
                    break;
                case EditKind.EditChangeComment:
                    ChangeComment(info.Items[0], info.NewComment, info.OldComment, false, true);
                    break;
            }
        }
        /// <summary>
        /// Repush brings back the entry undone last, which is then applied forward; a redone add
        /// goes through RestoreReplay because undoing it renamed its replay files aside.
        /// </summary>
        public async Task OnRedo()
        {
            if (!_undoInfo.CanRepush())
                return;
            _undoInfo.Repush();
            var info = _undoInfo.Top();
            switch (info.Kind)
            {
                case EditKind.EditScoreAdd:
                    await AddScore(info.Items, false);
                    break;
                case EditKind.EditScoreDelete:
                    await DeleteScore(info.Items, false);
                    break;
                case EditKind.EditChangeComment:
                    ChangeComment(info.Items[0], info.OldComment, info.NewComment, false, true);
                    break;
            }
        }

        /// <summary>
        /// The history is written on every call, undo and redo included.
        /// </summary>
        private async void ChangeComment(HistoryItem item, string oldComment, string newComment, bool pushundo, bool edit = false)
        {
            // edit is true only for undo and redo, which have to set the comment themselves.
            if (edit)
                item.Comment = newComment;
            if (pushundo)
            {
                _undoInfo.Push(new EditInfo { Kind = EditKind.EditChangeComment, Items = new List<HistoryItem> { item }, OldComment = oldComment, NewComment = newComment });
            }
            await WeatherTypingApplication.Instance.WriteHistory();
        }
        /// <summary>
        /// pushundo true marks a fresh import, whose replays are copied from sourceFolder; pushundo
        /// false marks undo or redo, whose replays are renamed back from the deletion extension.
        /// </summary>
        private async Task AddScore(IEnumerable<HistoryItem> items, bool pushundo, Folder sourceFolder = null)
        {
            CustomListViewRenderer.UnSelect(RankingLocal);
            // The items are copied into a list before any insert, so the loop never enumerates a
            // sequence that the inserts may change.
            List<HistoryItem> snapshot = new List<HistoryItem>();
            List<HistoryItem> added = new List<HistoryItem>();
            foreach (var file in items)
                snapshot.Add(file);
            foreach (var item in snapshot)
            {
                // Scores that InsertCheck rejects, such as ones already present, are skipped. The
                // undo entry lists only the scores added.
                if (WeatherTypingApplication.Instance.GetHistory().InsertCheck(item, true))
                {
                    WeatherTypingApplication.Instance.GetHistory().Insert(item, true);
                    added.Add(item);
                    if (!pushundo)
                    {
                        await RestoreReplay(item.Replay);
                    }
                    else
                    {
                        await CopyReplay(sourceFolder, item.Replay);
                    }
                }
            }
            // Filter lists are rebuilt keeping the current selections, ranks are recomputed and
            // the cache refreshed before the undo entry is pushed and the history written.
            UpdateFilter(false);
            UpdateRank();
            await WeatherTypingApplication.Instance.GetHistory().UpdateCache();
            if (pushundo && added.Count > 0)
                _undoInfo.Push(new EditInfo { Kind = EditKind.EditScoreAdd, Items = added });
            await WeatherTypingApplication.Instance.WriteHistory();
        }
        /// <summary>
        /// Removes each item and moves its replay aside with DeleteReplay, then refreshes as
        /// AddScore does. The undo entry holds its own copy of the snapshot, so undo re-adds
        /// exactly these items even if the caller's list changes later.
        /// </summary>
        private async Task DeleteScore(IEnumerable<HistoryItem> items, bool pushundo)
        {
            CustomListViewRenderer.UnSelect(RankingLocal);
            List<HistoryItem> snapshot = new List<HistoryItem>();
            foreach (var file in items)
                snapshot.Add(file);
            foreach (var item in snapshot)
            {
                WeatherTypingApplication.Instance.GetHistory().Remove(item);
                await DeleteReplay(item.Replay);
            }
            UpdateFilter(false);
            UpdateRank();
            await WeatherTypingApplication.Instance.GetHistory().UpdateCache();
            if (pushundo)
                _undoInfo.Push(new EditInfo { Kind = EditKind.EditScoreDelete, Items = new List<HistoryItem>(snapshot) });
            await WeatherTypingApplication.Instance.WriteHistory();
        }


        HistoryItem _currentItem = null;
        /// <summary>
        /// Keeps one item flagged IsSelected: the previous one is unflagged while the page is
        /// initialized, and the new one is flagged and shown in the graph. A null selection changes
        /// nothing, so the last item stays flagged and graphed.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (_currentItem != null && _initialized)
            {
                _currentItem.IsSelected = false;
            }
            if (e.SelectedItem != null)
            {
                (e.SelectedItem as HistoryItem).IsSelected = true;
                _currentItem = e.SelectedItem as HistoryItem;
                _graph.Result = e.SelectedItem as HistoryItem;
            }
        }

        /// <summary>
        /// A row whose Replay is null or empty does nothing; otherwise the replay name and the
        /// item's Check go to the rule page.
        /// </summary>
        public void OnClickReplay(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            HistoryItem item = (sender as Element)?.BindingContext as HistoryItem;
            if (item == null)
                return;
            if (string.IsNullOrEmpty(item.Replay))
                return;

            WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.Replay);
            WeatherTypingApplication.Instance.NavigateNext(PageEditRule.Instance());
            PageEditRule.Instance().SetReplay(item.Replay, item.Check);
            WeatherTypingApplication.Instance.InitP2P(false);
            WeatherTypingApplication.Instance.StartP2P("localhost", WeatherTypingApplication.Instance.WTClient.PlayerID);
        }
        /// <summary>
        /// Copies the row's replay from the local replay folder to a place the user picks in save
        /// mode; only IOException is caught and reported.
        /// </summary>
        public async void OnClickReplayExport(object sender, EventArgs e)
        {
            try
            {
                HistoryItem item = (sender as Element)?.BindingContext as HistoryItem;
                if (item == null)
                    return;
                File src = await (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false)).GetFile(item.Replay, false);
                // A score whose replay file is gone has nothing to export.
                if (src == null)
                    return;
                var files = await DependencyService.Get<IFilePicker>()?.PickFile(true, ResourceManager.Instance.GetString("SaveTitle"), _directory, ResourceManager.Instance.GetString("OpenReplay"), null, new List<string>() { "wr" }, ResourceManager.Instance.GetString("ButtonSave"));
                if (files == null || files.Count() != 1)
                    return;

                Folder folder = new Folder(Path.GetDirectoryName(files[0].fileName));
                await src.Copy(folder, files[0].Item2);
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + ex.Message, LogWriter.LogLevel.WARN);
                WeatherTypingApplication.Instance.OnError(ex.Message);
            }
        }

        /// <summary>
        /// Works as a toggle: a click while the shared upload popup is open only closes it;
        /// otherwise the popup opens centred with the clicked row as its item.
        /// </summary>
        public void OnClickUpload(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            if (ParentPage.UploadPopup.IsOpen)
            {
                ParentPage.UploadPopup.IsOpen = false;
                return;
            }

            HistoryItem item = (sender as Element)?.BindingContext as HistoryItem;
            if (item == null)
                return;
            ParentPage.UploadPopup.Item = item;
            ParentPage.UploadPopup.Placement = PlacementMode.Center;
            ParentPage.UploadPopup.HorizontalOffset = 0;
            ParentPage.UploadPopup.VerticalOffset = 0;
            ParentPage.UploadPopup.IsOpen = true;
        }

        public void OnClickDelete(object sender, EventArgs e)
        {
            HistoryItem item = (sender as Element)?.BindingContext as HistoryItem;
            if (item == null)
                return;
            OnDelete(item);
        }
        /// <summary>
        /// Deletes only after the user answers OK. A null item, as the Delete key sends, falls back
        /// to the list's selected row, and nothing happens if there is neither; the deletion pushes
        /// one undo entry.
        /// </summary>
        public async void OnDelete(HistoryItem item)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            if (await (Application.Current.MainPage as MainPage).Show(ResourceManager.Instance.GetString("WarningDeleteScore"), Common.UI.MessagePanel.MessageBoxButton.YesNo, Common.UI.MessagePanel.MessageBoxImage.Warning, Common.UI.MessagePanel.MessageBoxResult.Cancel) == Common.UI.MessagePanel.MessageBoxResult.OK)
            {
                if (item == null && RankingLocal.SelectedItem != null)
                    item = RankingLocal.SelectedItem as HistoryItem;
                if (item != null)
                    await DeleteScore(new List<HistoryItem> { item }, true);
            }
        }

        /// <summary>
        /// Key codes that OnKey compares the incoming key with.
        /// </summary>
        private const int KeyDelete = 421;
        private const int KeyUndo = 2273;
        private const int KeyRedo = 2272;

        /// <summary>
        /// Keys are ignored while the name filter box has focus or a comment edit is open, so
        /// Delete and the undo keys do not act on the list while the user types; Delete asks only
        /// when a row is selected.
        /// </summary>
        public override async void OnKey(int key)
        {
            if (_name.IsFocused)
                return;
            if (_comment != null)
                return;
            switch (key)
            {
                case KeyDelete:
                    if (RankingLocal.SelectedItem != null)
                        OnDelete(null);
                    break;
                case KeyUndo:
                    await OnUndo();
                    break;
                case KeyRedo:
                    await OnRedo();
                    break;
            }
        }

        /// <summary>
        /// A rank is the position in the current Items order, and a run of equal TotalPoint values
        /// shares the position of its first item: points 900, 800, 800, 700 get ranks 1, 2, 2, 4.
        /// Under a date sort, equal points share a rank only when they are adjacent.
        /// </summary>
        private void UpdateRank()
        {
            int num = 1;
            int rank = 1;
            int lastPoint = -1;
            foreach (var item in Items)
            {
                if (lastPoint != item.LocalScore.TotalPoint)
                {
                    rank = num;
                    lastPoint = item.LocalScore.TotalPoint;
                }
                item.No = rank;
                num++;
            }
        }

        /// <summary>
        /// Rebuilds the four selector lists from the current Results. With init, every selector
        /// goes back to the Init defaults; otherwise each current value is saved before its list is
        /// cleared and assigned again afterwards, so the user's choice survives the rebuild.
        /// </summary>
        private void UpdateFilter(bool init)
        {
            var results = WeatherTypingApplication.Instance.GetHistory().Results;
            //WordList
            string currentWord = CurrentWord;
            Words.Clear();
            // Names are listed distinct in first-seen Results order with empty names skipped and
            // the all-words entry last; results with words A, B, A give A, B, then the all entry.
            foreach (var word in results.Where(x => x.WordName != "").Select(x => x.WordName).Distinct().Select(x => x))
                Words.Add(word);
            Words.Add(ResourceManager.Instance.GetString("FilterAll"));
            if (init)
                CurrentWord = ResourceManager.Instance.GetString("FilterAll");
            else
                CurrentWord = currentWord;

            string currentInputMethod = CurrentInputMethod;
            //InputMethodList
            InputMethods.Clear();
            foreach (var word in results.Where(x => x.LocalScore.InputMethodName != "").Select(x => x.LocalScore.InputMethodName).Distinct().Select(x => x))
                InputMethods.Add(word);
            InputMethods.Add(ResourceManager.Instance.GetString("FilterAll"));
            if (init)
                CurrentInputMethod = ResourceManager.Instance.GetString("FilterAll");
            else
                CurrentInputMethod = currentInputMethod;

            string currentSort = CurrentSort;
            //SortList
            SortItems.Clear();
            SortItems.Add(ResourceManager.Instance.GetString("FilterSortTotalPoint"));
            SortItems.Add(ResourceManager.Instance.GetString("FilterSortDate"));
            if (init)
                CurrentSort = ResourceManager.Instance.GetString("FilterSortTotalPoint");
            else
                CurrentSort = currentSort;

            string currentOrder = CurrentOrder;
            //OrderList
            SortOrders.Clear();
            SortOrders.Add(ResourceManager.Instance.GetString("FilterOrderAsc"));
            SortOrders.Add(ResourceManager.Instance.GetString("FilterOrderDesc"));
            if (init)
                CurrentOrder = ResourceManager.Instance.GetString("FilterOrderDesc");
            else
                CurrentOrder = currentOrder;

            // OnSelectionChanged then has no previous item to unflag on its next call.
            _currentItem = null;
        }

        /// <summary>
        /// Moves a replay aside by renaming it to its name plus the deletion extension, so
        /// RestoreReplay can rename it back and DeleteTmp can remove it later.
        /// </summary>
        public async Task DeleteReplay(string filename)
        {
            Folder dir = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false);
            try
            {
                File file = await dir.GetFile(filename, false);
                // A missing replay is skipped, and a replay whose renamed name is already taken
                // stays under its own name.
                if (file != null)
                {
                    // 履歴消去後、windows再起動時に消えてしまうので
                    // ゴミバッグに入れる処理に変更
                    if (!await dir.IsExist(filename + ResourceManager.Instance.GetString("ReplayDelExt")))
                    {
                        await file.Rename(filename + ResourceManager.Instance.GetString("ReplayDelExt"));
                        LogWriter.Instance.Out("PageRankingLocal rename failed", LogWriter.LogLevel.DEBUG);
                    }
                }
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + ex.Message, LogWriter.LogLevel.WARN);
            }
        }
        /// <summary>
        /// Reverses DeleteReplay by renaming the name plus deletion extension back to the name;
        /// nothing happens if no renamed file exists, as after DeleteTmp has removed it.
        /// </summary>
        public async Task RestoreReplay(string filename)
        {
            Folder dir = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false);
            try
            {
                File file = await dir.GetFile(filename + ResourceManager.Instance.GetString("ReplayDelExt"), false);
                if (file == null)
                    return;
                await file.Rename(filename);
                LogWriter.Instance.Out("PageRankingLocal rename failed", LogWriter.LogLevel.DEBUG);
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + ex.Message, LogWriter.LogLevel.WARN);
            }
        }
        /// <summary>
        /// Copies one replay from sourceFolder's replay subfolder into the local replay folder,
        /// creating that folder if it is missing.
        /// </summary>
        public async Task CopyReplay(Folder sourceFolder, string filename)
        {
            // 途中経過ファイル
            if (filename == "")
                return;
            //コピー元存在するか
            File source = await (await sourceFolder.GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false)).GetFile(filename, false);
            // A replay missing from the source, or already present locally, is skipped, so
            // importing the same file twice copies nothing more.
            if (source == null)
                return;

            // フォルダがなければ作成
            Folder replayFolder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), true);

            // コピー先のフォルダ
            Folder dest = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay"), false);
            try
            {
                if (await replayFolder.IsExist(filename))
                {
                    LogWriter.Instance.Out("PageRankingLocal: exist" + source?.ToString(), LogWriter.LogLevel.DEBUG);
                    return;
                }
                await source.Copy(dest, "");
                LogWriter.Instance.Out("PageRankingLocal: " + source?.ToString() + " -> " + dest?.ToString(), LogWriter.LogLevel.DEBUG);
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + ex.Message, LogWriter.LogLevel.WARN);
            }
        }
        /// <summary>
        /// When the splitter moves, passes the root layout to the configured size manager under the
        /// RankingGraph key.
        /// </summary>
        private void OnSplitterUpdate(object sender, EventArgs e)
        {
            WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(_root, "RankingGraph");
        }
    }
}
