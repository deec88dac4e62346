/*
 * Singleton view model for the typing screen. Its bound properties are computed on demand from
 * WeatherTypingApplication (current word, players, speed controls, chat) and refreshed by raising
 * PropertyChanged with name strings. Those strings must match the property names. It also
 * implements the GameState hooks: OnKey, OnTouch and OnCommand return an ExecCommand and report
 * outcomes through ref flags such as nextword, penalty and end. Init subscribes to
 * PostChangePlayer and Destroy unsubscribes, so the two must be called in pairs. The PageGame is
 * static and reused across GeneratePage calls.
 */
using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.UI;
using com.garvilin.Lobby;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.view;
using System.Collections.Generic;
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.viewmodel
{
	public class GameStateGame : GameState, INotifyPropertyChanged
    {
        private static GameStateGame instance = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only in Replay mode when ReplayLocal is false; in any other mode the speed controls
        /// are hidden.
        /// </summary>
        public bool IsVisibleSpeed
        {
            get
            {
                return ((WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay) && (WeatherTypingConfig.Instance.ReplayLocal == false));
            }
        }

        private DelegateCommand _speedUpCommand;
        /// <summary>
        /// Created on first read and cached. Update's null-conditional RaiseCanExecuteChanged only
        /// reaches it once the view has read this property.
        /// </summary>
        public DelegateCommand SpeedUpCommand
        {
            get
            {
                if (_speedUpCommand == null)
                {
                    _speedUpCommand = new DelegateCommand(OnSpeedUp, CanSpeedUp);
                }
                return _speedUpCommand;
            }
        }

        /// <summary>
        /// Speed-up is disabled while Toggle is positive. For example, Toggle 0 enables both
        /// directions, Toggle 1 disables only speed-up, and Toggle -1 disables only speed-down.
        /// </summary>
        public bool CanSpeedUp(object parameter)
        {
            if (0 < WeatherTypingApplication.Instance.Toggle)
            {
                return false;
            }
            return true;
        }

        public void OnSpeedUp(object parameter)
        {
            WeatherTypingApplication.Instance.Speedup();   
        }

        private DelegateCommand _speedDownCommand;
        public DelegateCommand SpeedDownCommand
        {
            get
            {
                if (_speedDownCommand == null)
                {
                    _speedDownCommand = new DelegateCommand(OnSpeedDown, CanSpeedDown);
                }
                return _speedDownCommand;
            }
        }

        /// <summary>
        /// Mirror of CanSpeedUp: only a negative Toggle disables this command.
        /// </summary>
        public bool CanSpeedDown(object parameter)
        {
            if (WeatherTypingApplication.Instance.Toggle < 0)
            {
                return false;
            }
            return true;
        }

        public void OnSpeedDown(object parameter)
        {
            WeatherTypingApplication.Instance.Speeddown();
        }

        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    // No CanExecute is given, so the back command is always enabled.
                    _backCommand = new DelegateCommand(OnBack);
                }
                return _backCommand;
            }
        }

        /// <summary>
        /// Does not end the game itself; it hands the back kind, cast to int, to the application's
        /// touch handling.
        /// </summary>
        private void OnBack(object parameter)
        {
            WeatherTypingApplication.Instance.OnTouch((int)CommandItem.Kind.back);
        }

        /// <summary>
        /// Created lazily on first access; the private constructor makes this the only way to
        /// obtain the view model.
        /// </summary>
        public static GameStateGame Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameStateGame();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no current word, so the binding never receives
        /// null; GetWord is called twice.
        /// </summary>
        public string Kanji
        {
            get
            {
                if (WeatherTypingApplication.Instance.GetWord() == null)
                {
                    return "";
                }
                return WeatherTypingApplication.Instance.GetWord().Kanji;
            }
        }
        public string Hira
        {
            get
            {
                if (WeatherTypingApplication.Instance.GetWord() == null)
                {
                    return "";
                }
                return WeatherTypingApplication.Instance.GetWord().Hira;
            }
        }

        public IEnumerable<Player> Players
        {
            get
            {
                return WeatherTypingApplication.Instance.GetPlayers();
            }
        }

        /// <summary>
        /// Constant true, so the reading is always shown.
        /// </summary>
        public bool ShowHira
        {
            get
            {
                return true;
            }
        }

        private bool _isWaiting = false;
        /// <summary>
        /// The setter also raises Kanji and Hira so the word display refreshes whenever the waiting
        /// state is assigned. It raises these even when the value is unchanged.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Kanji"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hira"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsWaiting"));
            }
        }

        /// <summary>
        /// False when the lobby or its client is absent; otherwise follows the client's login
        /// state. It is re-raised by Update.
        /// </summary>
        public bool IsShowChat
        {
            get
            {
                if ((LobbyCS.Instance == null) || (LobbyCS.Instance.ClientInstance == null))
                {
                    return false;
                }
                return LobbyCS.Instance.ClientInstance.IsLogin();
            }
        }

        /// <summary>
        /// The key layout is shown only on the desktop idiom.
        /// </summary>
        public bool IsShowKeyArray
        {
            get
            {
                return (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Desktop);
            }
        }

        /// <summary>
        /// Static page shared by the singleton. IsChat and InputChat dereference it, so
        /// GeneratePage must have run before either is used.
        /// </summary>
        private static PageGame _page;
        public bool IsChat
        {
            get
            {
                return _page.IsChat;
            }
        }

        public bool InputChat(int key)
        {
            return _page.InputChat(key);
        }

        private GameStateGame()
        {
        }

        /// <summary>
        /// Builds the page once and calls Init on every request, so each time the same page is
        /// returned re-initialised.
        /// </summary>
        public override Xamarin.Forms.Page GeneratePage()
        {
            if (_page == null)
            {
                _page = new PageGame(this);
            }
            _page.Init();
            return _page;
        }

        /// <summary>
        /// Only local players refresh the word and speed bindings. Within those, the display string
        /// is rebuilt when there is no IM plugin or the player is a PrePlayer or CPU. Every player
        /// then triggers a Players refresh, Update, and one more PostChangePlayer subscription, so
        /// a repeated Init without Destroy makes OnChangePlayer run once per extra subscription.
        /// </summary>
        public override void Init(Player player)
        {
            // 先行入力以外のローカルプレイヤーならコマンドUIをたたく
            if(player is PlayerLocal)
            { 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Kanji"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hira"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleSpeed"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanSpeedUp"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanSpeedDown"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowHira"));
                if ((VersionWeatherTyping.InstanceApp.IMPlugin() == false)
                    || (player.Kind == Player.PlayerKind.PrePlayer) || (player.Kind == Player.PlayerKind.CPU))
                {
                    // IM プラグインがない場合の入力は、UIからアルゴリズム構築を呼び出す
                    player.UpdateDisplayString();
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Players"));
            this.Update();
            WeatherTypingApplication.Instance.PostChangePlayer += OnChangePlayer;
        }

        /// <summary>
        /// Removes one subscription added by Init.
        /// </summary>
        public override void Destroy(Player player)
        {
            WeatherTypingApplication.Instance.PostChangePlayer -= OnChangePlayer;
        }

        /// <summary>
        /// Delegates to the local player; nothing in this view model changes.
        /// </summary>
        public void UpdateBinding()
        {
            WeatherTypingApplication.Instance.GetLocalPlayer().UpdateBinding();
        }

        private void OnChangePlayer()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Players"));
        }

        /// <summary>
        /// Escape first closes an open soft keyboard and returns none; with no keyboard shown it
        /// returns back/End. Retired or penalised players' keys are ignored. An accepted key that
        /// completes the word calls CompleteWord, adds one point and sets nextword. A rejected key
        /// before completion sets penalty when word accuracy is below the host limit. All other
        /// outcomes go through the ref flags, since the returned command is none; remove is never
        /// set here.
        /// </summary>
        public override ExecCommand OnKey(bool first, Player player, int key, CommandItem.Result result, ref bool nextword, ref bool penalty, ref bool remove)
        {
            LogWriter.Instance.Out(player.Name + ":input[" + key + "]", LogWriter.LogLevel.info);
            // 特殊キー判定
            if (key == Common.IO.KeyCode.Escape)
            {
                if ((Xamarin.Forms.DependencyService.Get<com.garvilin.Common.DI.IKeyboard>() != null)
                    && (Xamarin.Forms.DependencyService.Get<com.garvilin.Common.DI.IKeyboard>().IsShowKeyboard == true))
                {
                    Xamarin.Forms.DependencyService.Get<com.garvilin.Common.DI.IKeyboard>().IsShowKeyboard = false;
                    return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
                }
                return new ExecCommand(CommandItem.Kind.back, 0, CommandItem.Result.End);
            }
            if (player.IsRetired || player.IsPenalty)
            {
                return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
            }
            // キー判定と結果格納
            if (player.Input(key, result))
            {
                LogWriter.Instance.Out(player.Name + ":accept", LogWriter.LogLevel.info);
                if (player.IsAccept())
                {
                    LogWriter.Instance.Out(player.Name + ":complete", LogWriter.LogLevel.info);
                    // 単語完了処理
                    player.CompleteWord();
                    // 得点UP
                    player.Point++;
                    nextword = true;
                }
                // Sounds play only when gallery sound is on and the local player is both host and
                // gallery. In multi mode the first player gets the _l sound and others the _r
                // sound; otherwise only the first player is heard.
                if (WeatherTypingConfig.Instance.IsSoundGallery 
                    && (WeatherTypingApplication.Instance.GetLocalPlayer().IsHost)
                    && (WeatherTypingApplication.Instance.GetLocalPlayer().IsGallery))
                {
                    if (WeatherTypingConfig.Instance.IsSoundMulti == true)
                    {
                        if (first)
                        {
                            WeatherTypingApplication.Instance.PlaySound("type_l");
                        }
                        else
                        {
                            WeatherTypingApplication.Instance.PlaySound("type_r");
                        }
                    }
                    else
                    {
                        if (first)
                        {
                            WeatherTypingApplication.Instance.PlaySound("type");
                        }
                    }
                }
            }
            else
            {
                int wa = player.WordAccuracy;
                int lmt = WeatherTypingConfig.Instance.RuleHost.AccuracyLimitWord;
                if(player.IsAccept() == false)
                {
                    // Strictly below the limit: with a limit of 90, accuracy 89 sets penalty but
                    // 90 does not.
                    if (wa < lmt)
                    {
                        penalty = true;
                    }
                    LogWriter.Instance.Out(player.Name + ":miss " + key, LogWriter.LogLevel.warning);
                    if (WeatherTypingConfig.Instance.IsSoundGallery
                        && (WeatherTypingApplication.Instance.GetLocalPlayer().IsHost)
                        && (WeatherTypingApplication.Instance.GetLocalPlayer().IsGallery))
                    {
                        if (WeatherTypingConfig.Instance.IsSoundMulti == true)
                        {
                            if (first)
                            {
                                WeatherTypingApplication.Instance.PlaySound("miss_l");
                            }
                            else
                            {
                                WeatherTypingApplication.Instance.PlaySound("miss_r");
                            }
                        }
                        else
                        {
                            if (first)
                            {
                                WeatherTypingApplication.Instance.PlaySound("miss");
                            }
                        }
                    }
                }
            }
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        /// <summary>
        /// Touch maps only back to back/End; every other kind yields none.
        /// </summary>
        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            if(command == CommandItem.Kind.back)
            {
                return new ExecCommand(CommandItem.Kind.back, 0, CommandItem.Result.End);
            }
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        /// <summary>
        /// Back plays a click, logs the player and sets end. The returned command is none whatever
        /// the input.
        /// </summary>
        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            if (command == CommandItem.Kind.back)
            {
                WeatherTypingApplication.Instance.PlaySound("click");
                LogWriter.Instance.Out("player[" + player.Name + "] end", LogWriter.LogLevel.warning);
                end = true;
            }
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        /// <summary>
        /// Re-evaluates the speed commands' CanExecute (skipping ones not yet created) and
        /// refreshes IsShowChat, whose login state can change at any time.
        /// </summary>
        public void Update()
        {
            _speedDownCommand?.RaiseCanExecuteChanged();
            _speedUpCommand?.RaiseCanExecuteChanged();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsShowChat"));
        }
    }
}
