/*
 * Pages through the web ranking fifty entries at a time. Init, a search or a page step sets the
 * offset, then Load clears the list, asks WTRankingManager for that slice sorted by TotalPoint
 * descending with the chosen field and text, and refills it. Page keys and buttons both go through
 * Page. Cancel first closes the filter panel.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.ranking;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The web ranking, a page of rankings at a time by total points, filtered by a word list,
    /// input method or name.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageRankingWeb : PageRankingDetail
    {
        private const int PageSize = 50;
        /// <summary>
        /// The same values WTKeyCode gives PAGEUP and PAGEDOWN.
        /// </summary>
        private const int KeyPageUp = 411;
        private const int KeyPageDown = 412;

        private WTRankingManager _ranking = new WTRankingManager();
        /// <summary>
        /// Index of the first ranking asked for; it starts at 0 and only moves by PageSize, so it
        /// is a multiple of PageSize.
        /// </summary>
        private int _offset;
        private string _message;

        public ObservableCollection<WTRanking> Rankings { get; } = new ObservableCollection<WTRanking>();

        /// <summary>
        /// The field searched, as the server names it, and the text it must hold.
        /// </summary>
        public ObservableCollection<string> SearchItems { get; } = new ObservableCollection<string> { "", "WordName", "InputMethodName", "Name" };
        /// <summary>
        /// Load sends a null Search or SearchValue as an empty string.
        /// </summary>
        public string Search { get; set; } = "";
        public string SearchValue { get; set; } = "";

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged(nameof(Message)); }
        }

        public PageRankingWeb()
        {
            InitializeComponent();
            BindingContext = this;
        }

        public override async Task Init(LayoutConditionManager layoutCondition)
        {
            _offset = 0;
            await Load();
        }

        public override void Destroy(LayoutConditionManager layoutCondition)
        {
            Rankings.Clear();
        }

        public override async Task<bool> Cancel()
        {
            // While the filter panel is open, cancel only closes it and returns false; with it
            // closed, cancel returns true.
            if (_filter.IsOpen)
            {
                _filter.IsOpen = false;
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public override void OnImport()
        {
        }

        public override void OnReplay()
        {
        }

        public override void OnFilter()
        {
            _filter.IsOpen = !_filter.IsOpen;
        }

        public override async void OnKey(int key)
        {
            switch (key)
            {
                case KeyPageUp:
                    await Page(-PageSize);
                    break;
                case KeyPageDown:
                    await Page(PageSize);
                    break;
            }
        }

        private async Task Page(int delta)
        {
            // Ignores a step that would make the offset negative, and a forward step when the
            // current page held fewer than PageSize rows, which is taken as the last page; at
            // offset 0 page up would give -50, and with 30 rows page down is ignored.
            if (_offset + delta < 0 || (delta > 0 && Rankings.Count < PageSize))
            {
                return;
            }
            _offset += delta;
            await Load();
        }

        /// <summary>
        /// Reads one page from the server; a failure shows its message in place of the list.
        /// </summary>
        private async Task Load()
        {
            // Cleared before the request so an old page never shows with the loading message;
            // after a failure the list stays empty.
            Rankings.Clear();
            Message = ResourceManager.Instance.GetString("Loading");
            try
            {
                await _ranking.Init();
                foreach (WTRanking ranking in await _ranking.GetRankings(_offset, PageSize, "TotalPoint desc", Search ?? "", SearchValue ?? ""))
                {
                    Rankings.Add(ranking);
                }
                Message = "";
            }
            catch (Exception e)
            {
                // Any exception, including one from Init, is logged as a warning and shown after
                // the ErrorWebRanking text instead of reaching the async void handlers that call
                // Load.
                LogWriter.Instance.Out("PageRankingWeb: " + e.Message, LogWriter.LogLevel.Warning);
                Message = ResourceManager.Instance.GetString("ErrorWebRanking") + " " + e.Message;
            }
        }

        private async void OnSearch(object sender, EventArgs e)
        {
            _filter.IsOpen = false;
            // A new search starts again from the first page.
            _offset = 0;
            await Load();
        }

        private async void OnPageUp(object sender, EventArgs e)
        {
            await Page(-PageSize);
        }

        private async void OnPageDown(object sender, EventArgs e)
        {
            await Page(PageSize);
        }
    }
}
