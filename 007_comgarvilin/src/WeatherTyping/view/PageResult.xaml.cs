using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The results of a game: each player's rank, speed, accuracy, words completed and points,
    /// and its graph. Again plays another game with the same players (SendRestart tells the
    /// others); Back leaves as the rule page's Back does.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageResult : ContentPage, IKeyboardListener
    {
        private static PageResult _instance;

        /// <summary>
        /// The result page showing the given results.
        /// </summary>
        public static PageResult Instance(HistoryItem history)
        {
            if (_instance == null)
            {
                _instance = new PageResult();
            }
            _instance.Result = history;
            return _instance;
        }

        private HistoryItem _result;

        public HistoryItem Result
        {
            get { return _result; }
            set
            {
                _result = value;
                OnPropertyChanged(nameof(Result));
                OnPropertyChanged(nameof(Scores));
                _graph.Result = value;
            }
        }

        /// <summary>
        /// The players' scores, ranked the best first by the rule's winner (total points or words);
        /// galleries, and the watcher of a replay, have none.
        /// </summary>
        public IEnumerable<HistoryItem.PlayerScore> Scores
        {
            get
            {
                var scores = (_result?.PlayerScores.Cast<HistoryItem.PlayerScore>() ?? Enumerable.Empty<HistoryItem.PlayerScore>())
                    .Where(x => !x.IsGallery && (x.Player == null || WeatherTypingApplication.Instance.GetPlayers().Contains(x.Player)))
                    .OrderByDescending(x => WeatherTypingConfig.Instance.RuleResult.WinAll == model.Rule.WinAllType.Word ? x.Complete : x.TotalPoint).ToList();
                for (int i = 0; i < scores.Count; i++)
                {
                    scores[i].Rank = i + 1;
                }
                return scores;
            }
        }

        private DelegateCommand _againCommand;
        public DelegateCommand AgainCommand
        {
            get
            {
                if (_againCommand == null)
                {
                    _againCommand = new DelegateCommand(OnAgain, x => WeatherTypingApplication.Instance.GetGameMode() != WeatherTypingApplication.GameMode.Replay && !WeatherTypingApplication.Instance.IsGallery);
                }
                return _againCommand;
            }
        }

        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new DelegateCommand(OnBack);
                }
                return _backCommand;
            }
        }

        private PageResult()
        {
            InitializeComponent();
            BindingContext = this;
        }

        private void OnAppearing(object sender, EventArgs e)
        {
            // Another player's Again brings this player to the rule page too.
            WeatherTypingApplication.Instance.RestartCallback += OnRestart;
            AgainCommand.RaiseCanExecuteChanged();
        }

        private void OnDisappearing(object sender, EventArgs e)
        {
            WeatherTypingApplication.Instance.RestartCallback -= OnRestart;
        }

        private void OnAgain(object parameter)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.SendRestart();
            OnRestart();
        }

        private void OnRestart()
        {
            UIDispatcher.UIDispatch(() => WeatherTypingApplication.Instance.NavigateNext(PageEditRule.Instance()));
        }

        private void OnBack(object parameter)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.BackPrev();
        }

        /// <summary>
        /// Enter plays again, Escape goes back.
        /// </summary>
        public bool OnKey(int key)
        {
            switch (key)
            {
                case Common.IO.KeyCode.Enter:
                    if (AgainCommand.CanExecute(null))
                    {
                        OnAgain(null);
                    }
                    return true;
                case Common.IO.KeyCode.Escape:
                    OnBack(null);
                    return true;
            }
            return false;
        }

        public bool OnComposing(string text)
        {
            return false;
        }

        public bool OnCommit(string text)
        {
            return false;
        }
    }
}
