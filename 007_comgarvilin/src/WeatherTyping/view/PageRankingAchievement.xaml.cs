/*
 * Shows the player's standing on the ranking server as one block per word category, each holding
 * one line per input method. Init fills two category lists from the system-authored word sources
 * and input methods and hooks the login popup's close callback. The update button toggles that
 * popup, and closing it without cancelling authenticates, fetches the ranking and rebuilds the
 * Rankings collection. A failed update reopens the popup, so the user retries by closing it again.
 * The page is its own binding context, so changes to MessageRanking and Rankings reach the XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Resource;
using com.garvilin.Common.Log;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.ranking;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.model.input;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    /// <summary>全国一括ランキング</summary>
    public partial class PageRankingAchievement : PageRankingDetail
    {
        /// <summary>初期化完了フラグ</summary>
        private bool _initialized = false;
        /// <summary>ランキングサーバマネージャ</summary>
        private WTRankingManager _ranking = new WTRankingManager();
        /// <summary>ページ表示時カテゴリ一覧</summary>
        private List<Category> _words = new List<Category>();
        /// <summary>ページ表示時サブカテゴリ一覧</summary>
        private List<Category> _inputMethods = new List<Category>();
        /// <summary>ランキング表示機能の結果文</summary>
        private string _messageRanking = "";

        /// <summary>
        /// Leaving this page is never blocked: the result is always true.
        /// </summary>
        public override async Task<bool> Cancel()
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Key, filter, replay and import actions from the parent have no effect on this page.
        /// </summary>
        public override void OnKey(int key) { }
        public override void OnFilter() { }
        public override void OnReplay() { }
        public override void OnImport() { }

        /// <summary>ランキング表示機能の結果文</summary>
        public string MessageRanking
        {
            get { return _messageRanking; }
            set
            {
                _messageRanking = value;
                // Called with no argument, so the caller's member name is raised and the binding
                // to MessageRanking refreshes.
                OnPropertyChanged();
            }
        }

        /// <summary>ランキング表示対象一覧</summary>
        public ObservableCollection<RankingItem> Rankings { get; set; } = new ObservableCollection<RankingItem>();

        /// <summary>コンストラクタ</summary>
        public PageRankingAchievement()
        {
            InitializeComponent();
            // XAML bindings resolve MessageRanking and Rankings on this page itself.
            BindingContext = this;
            // UI設定
            MessageRanking = ResourceManager.Instance.GetString("AchievementRankingHelp");
        }

        /// <summary>初期化処理を行います</summary>
        /// <param name="layoutCondition">レイアウト状態</param>
        /// <returns>Task</returns>
        public override async Task Init(LayoutConditionManager layoutCondition)
        {
            LogWriter.Instance.Out("RankingAchievement.Init", LogWriter.LogLevel.DEBUG);

            // 初期化済みなら破棄
            if (_initialized)
            {
                // Destroy empties _words and _inputMethods first; Init() only appends, so without
                // this a second visit would list every category twice.
                Destroy(layoutCondition);
            }

            await Init();

            // Set only after the category lists are filled and the callback is hooked.
            _initialized = true;
        }

        public async Task Init()
        {
            // 掲示対象一覧設定
            await WordSourceFactory.Init();
            // The first entry stands for all words; its Language stays null, and UpdateRanking
            // recognises it by comparing Name with the same localized string.
            _words.Add(new Category { Name = ResourceManager.Instance.GetString("WordAll") });
            foreach (WordSource ws in WordSourceFactory.Words)
            {
                if (ws.Author == KnownSignature.GarvilinSystem)
                {
                    _words.Add(new Category { Name = ws.Name, Language = ws.Language });
                }
            }
            // 入力環境
            foreach (InputMethod im in InputMethodFactory.InputMethods)
            {
                if (im.Author != KnownSignature.GarvilinSystem)
                {
                    continue;
                }
                // Content is loaded before im.Language is read below.
                await InputMethodFactory.LoadContent(im);
                // Only the first input method with a given name adds categories, one per language
                // it lists. For example, a method listing two languages adds two entries with the
                // same Name.
                if (_inputMethods.Count(x => x.Name == im.Name) != 0)
                {
                    continue;
                }
                foreach (string language in im.Language)
                {
                    _inputMethods.Add(new Category { Name = im.Name, Language = language });
                }
            }

            // 認証パネルのコールバックを追加
            Login login = ParentPage.LoginPopup;
            // Init runs on each visit to this one page: the handler is added once.
            login.CloseCallback -= OnLoginClose;
            login.CloseCallback += OnLoginClose;

            // After the lists are filled, the root is hidden for 100 ms and then shown again.
            _root.IsVisible = false;

            await Task.Delay(100);

            _root.IsVisible = true;
        }

        /// <summary>
        /// When the popup closes without cancelling, the ranking is fetched. On failure the popup
        /// opens again, and its next close calls this handler again.
        /// </summary>
        private async void OnLoginClose(bool cancel)
        {
            if (!cancel)
            {
                if (!await UpdateRanking())
                {
                    // リトライ
                    ParentPage.LoginPopup.IsOpen = true;
                }
            }
        }

        /// <summary>終了処理を行います</summary>
        /// <param name="layoutCondition">レイアウト状態</param>
        public override void Destroy(LayoutConditionManager layoutCondition)
        {
            // メニューレイアウトはクリア
            _words.Clear();
            _inputMethods.Clear();
            // 初期化前なら無視
            if (!_initialized)
            {
                return;
            }
            _initialized = false;
        }


        /// <summary>ランキング更新</summary>
        public void OnUpdateRanking(object sender, EventArgs args)
        {
            // Each press flips the popup between open and closed; the fetch only starts from
            // OnLoginClose.
            ParentPage.LoginPopup.IsOpen = !ParentPage.LoginPopup.IsOpen;
        }

        private async Task<bool> UpdateRanking()
        {
            try
            {
                // 認証
                await _ranking.Init();
                // Credentials come from the stored config and not from the popup. A false result
                // shows an error and leaves the current list untouched.
                if (!await _ranking.Authenticate(WeatherTypingConfig.Instance.PlayerName, WeatherTypingConfig.Instance.PlayerPassword))
                {
                    await (Application.Current.MainPage as MainPage).Show(ResourceManager.Instance.GetString("ErrorUserAuth"));
                    return false;
                }

                // 内容を削除
                Rankings.Clear();
                // _items belongs to the base page and is cleared together with the shown list.
                _items.Clear();
                MessageRanking = ResourceManager.Instance.GetString("Loading");

                // ランキング検索: 全て
                List<WTRanking> datas = await _ranking.GetRankings(0, -1, "TotalPoint desc", "", "");

                // Grouping
                MessageRanking = "";
                // GroupBy keeps the order of datas inside each group, so a position in a group
                // follows the order the server returned.
                var groupsIM = datas.GroupBy(x => new { x.InputMethodName });
                var groupsWordIM = datas.GroupBy(x => new { x.WordName, x.InputMethodName });

                foreach (var word in _words)
                {
                    // Also true for any word source whose name equals the localized all-words
                    // text.
                    bool all = (word.Name == ResourceManager.Instance.GetString("WordAll"));
                    RankingItem ri = new RankingItem { Word = word.Name, Detail = new ObservableCollection<RankingDetail>() };

                    foreach (var im in _inputMethods)
                    {
                        // The all-words block pairs with every input method. Other blocks only
                        // pair with input methods of the same language.
                        if (word.Name != ResourceManager.Instance.GetString("WordAll") && word.Language != im.Language)
                        {
                            continue;
                        }

                        // 自分の順位を取得
                        var wtrs = datas.Where(x => x.Name == WeatherTypingConfig.Instance.PlayerName && (all || x.WordName == word.Name) && x.InputMethodName == im.Name).Select((x, i) => new { Data = x, Rank = i }); ;
                        // No entry for this player gives a detail that keeps the constructor's
                        // no-result and no-rank texts.
                        if (wtrs.Count() == 0)
                        {
                            ri.Detail.Add(new RankingDetail { InputMethod = im.Name });
                        }
                        else
                        {
                            int cRank = 0;
                            int cTotal = 0;
                            if (all)
                            {
                                var wtg = groupsIM.Where(x => x.Key.InputMethodName == im.Name);
                                if (wtg.Count() > 0 && wtg.First().Where(x => x.Name == WeatherTypingConfig.Instance.PlayerName).Count() > 0)
                                {
                                    // The category rank is the 1-based position of the player's
                                    // first entry in the group. For example, index 2 in a group of
                                    // 5 gives cRank 3 and cTotal 5.
                                    cRank = wtg.First().ToList().IndexOf(wtg.First().Where(x => x.Name == WeatherTypingConfig.Instance.PlayerName).First()) + 1;
                                    cTotal = wtg.First().Count();
                                }
                            }
                            else
                            {
                                var wtg = groupsWordIM.Where(x => x.Key.WordName == word.Name && x.Key.InputMethodName == im.Name);
                                if (wtg.Count() > 0 && wtg.First().Where(x => x.Name == WeatherTypingConfig.Instance.PlayerName).Count() > 0)
                                {
                                    cRank = wtg.First().ToList().IndexOf(wtg.First().Where(x => x.Name == WeatherTypingConfig.Instance.PlayerName).First()) + 1;
                                    cTotal = wtg.First().Count();
                                }
                            }

                            // The points and No shown come from the player's first matching entry.
                            // The total rank is out of every entry in datas, and the category rank
                            // stays empty when cRank is 0.
                            ri.Detail.Add(new RankingDetail
                            {
                                InputMethod = im.Name,
                                TotalPoint = string.Format(ResourceManager.Instance.GetString("AchievementTotalPoint"), wtrs.First().Data.TotalPoint.ToString()),
                                TotalRanking = string.Format(ResourceManager.Instance.GetString("AchievementTotalRank"), wtrs.First().Data.No.ToString(), datas.Count().ToString()),
                                CategoryRanking = cRank == 0 ? "" : string.Format(ResourceManager.Instance.GetString("AchievementCategoryRank"), cRank.ToString(), cTotal.ToString())
                            });
                        }
                    }
                    // A block is added even when no input method matched its language, so its
                    // Detail stays empty.
                    Rankings.Add(ri);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed fetch, is shown to the user and returns false,
                // which reopens the login popup.
                await (Application.Current.MainPage as MainPage).Show(ex.Message);
                return false;
            }
        }

        /// <summary>カテゴリ表示物</summary>
        public class RankingItem
        {
            /// <summary>カテゴリ名称</summary>
            public string Word { get; set; }
            /// <summary>詳細内容</summary>
            public ObservableCollection<RankingDetail> Detail { get; set; } = new ObservableCollection<RankingDetail>();
        }

        /// <summary>サブカテゴリ表示物</summary>
        public class RankingDetail
        {
            /// <summary>サブカテゴリ名称</summary>
            public string InputMethod { get; set; }
            /// <summary>総獲得ポイント</summary>
            public string TotalPoint { get; set; }
            /// <summary>全体順位</summary>
            public string TotalRanking { get; set; }
            /// <summary>個別順位</summary>
            public string CategoryRanking { get; set; }

            /// <summary>表示item生成</summary>
            public RankingDetail()
            {
                // These defaults are what a detail shows when the player has no entry.
                // CategoryRanking is left unset.
                TotalPoint = ResourceManager.Instance.GetString("AchievementNoResult");
                TotalRanking = ResourceManager.Instance.GetString("AchievementNoRank");
            }
        }

        /// <summary>カテゴリ情報</summary>
        private struct Category
        {
            /// <summary>
            /// Display name, matched by value against ranking entries' WordName or InputMethodName.
            /// </summary>
            public string Name;
            /// <summary>
            /// Used to pair word and input method categories; an input method gets one Category per
            /// language.
            /// </summary>
            public string Language;
        }
    }


}
