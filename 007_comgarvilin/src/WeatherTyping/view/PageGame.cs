/*
 * Hosts the game screen for a GameStateGame and manages its setup and teardown across appear and
 * disappear events. On appearing it registers layout-aware children with a shared
 * LayoutConditionManager and chooses the keyboard mode. Outside replay, or when ReplayLocal is
 * set, it also subscribes to the local player's PrePlayer and may start key monitoring, then
 * initializes chat and zoom. Disappearing reverses this, and _initialized keeps teardown from
 * running twice. The chat and zoom panels are kept mutually exclusive, and key-array visibility is
 * saved to the config.
 */
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.Common.DI;
using com.garvilin.Common.Log;
using com.garvilin.Common.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.UI;
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageGame : ContentPage
    {
        public double Progress
        {
            get
            {
                // The page's BindingContext is set to the game state, so this yields 0 unless the
                // context is a Player.
                var player = BindingContext as Player;
                if (player == null) return 0;
                double progress = Convert.ToDouble(1);
                double cmp = Convert.ToDouble(player.Complete);
                double cnt = Convert.ToDouble(player.WordCount);
                // With no words there is nothing to complete, so progress is reported as 0.
                if (cnt == 0) return 0;
                // Fraction of words completed: Complete 3 and WordCount 12 give 0.25.
                double result = (progress * cmp) / cnt;
                return result;
            }
        }
        public bool IsChat { get { return _chat.IsOpen; } }

        /// <summary>
        /// Forwards a key to the chat panel and returns its result.
        /// </summary>
        public bool InputChat(int key)
        {
            return _chat.OnKey(key);
        }

        /// <summary>
        /// Shared by all layout-aware children; it is filled in OnAppearing and cleared in
        /// OnDisappearing, so each appearance registers the children again.
        /// </summary>
        LayoutConditionManager _layoutCondition = new LayoutConditionManager();

        public PageGame(GameStateGame gameState)
        {

            InitializeComponent();

            BindingContext = gameState;


            // The composite view binds to the local player, while the rest of the page binds to
            // the game state.
            _composite.BindingContext = WeatherTypingApplication.Instance.GetLocalPlayer();
        }

        public void Init()
        {
        }

        bool _initialized;
        // The local player's PrePlayer that OnPlayerChanged is subscribed to.
        PlayerPrePlayer _subscribed;

        async void OnAppearing(object sender, EventArgs e)
        {
            LogWriter.Instance.Out("Game.OnAppearing", LogWriter.LogLevel.INFO);
            if (_initialized)
            {
                // Appearing twice without a disappear first runs teardown, so the layout manager
                // and panels are not set up twice.
                OnDisappearing(null, null);
            }
            _layoutCondition.AddElement(_kanji);
            _layoutCondition.AddElement(_hira);
            _layoutCondition.AddElement(_alphabet);
            _speedUp.InitLayout(_layoutCondition);
            _speedDown.InitLayout(_layoutCondition);
            _back.InitLayout(_layoutCondition);
            _chat.InitLayout(_layoutCondition);
            // Applies the current page size once, now that all elements are registered.
            _layoutCondition.SizeChanged(Width, Height, false);

            ((GameStateGame)BindingContext).UpdateBinding();

            if (WeatherTypingConfig.Instance.IsDisplayKeyArray)
            {
                _keyarray.Show(true);
            }

            //リプレイ処理
            if (WeatherTypingApplication.Instance.GetGameMode() != WeatherTypingApplication.GameMode.Replay || WeatherTypingConfig.Instance.ReplayLocal)
            {
                // Reached unless the game is a replay with ReplayLocal off.
                if (WeatherTypingApplication.Instance.GetLocalPlayer() != null)
                {
                    // ソフトウェアキーボードの初期設定
                    if (WeatherTypingApplication.Instance.GetLocalPlayer().CurrentInputMethod.IsSoftwareKeybaord())
                    {
                        // 変換中のカーソルを吸収させるため
                        if (DependencyService.Get<IKeyboard>() != null)
                        {
                            DependencyService.Get<IKeyboard>().KeyboardMode = KeyboardMode.IME;
                        }
                    }
                    else
                    {
                        if (DependencyService.Get<IKeyboard>() != null)
                        {
                            // Input methods that are not software-keyboard based get Emulation
                            // mode.
                            DependencyService.Get<IKeyboard>().KeyboardMode = KeyboardMode.Emulation;
                        }
                    }

                    // This subscription is removed in OnDisappearing, so each appearance keeps a
                    // single handler.
                    if (_subscribed != null)
                    {
                        _subscribed.PropertyChanged -= OnPlayerChanged;
                    }
                    // The exact PrePlayer instance is stored, so OnDisappearing can unsubscribe it
                    // even if the local player has changed.
                    _subscribed = WeatherTypingApplication.Instance.GetLocalPlayer().PrePlayer;
                    _subscribed.PropertyChanged += OnPlayerChanged;
                }

                //ハードウェアキーボードの処理
                if (DeviceHelper.IsMobile() && !WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard)
                {
                    // Paired with EndMonitor in OnDisappearing, which checks the same condition.
                    DependencyService.Get<IKeyboard>().StartMonitor();
                }
            }
            // The lobby color channels are 0–255 and are scaled to 0–1, so R 255 becomes 1.0 and R
            // 51 becomes 0.2.
            _chat.PlayerColor = new Color(
                Lobby.game.LobbyConfig.Instance.PlayerColor.R / 255.0,
                Lobby.game.LobbyConfig.Instance.PlayerColor.G / 255.0,
                Lobby.game.LobbyConfig.Instance.PlayerColor.B / 255.0);
            _chat.Init();
            _root.IsVisible = false;
            await Task.Delay(100);
            _root.IsVisible = true;
            _zoom.Init();
            // Set only after the awaited delay. If the page disappears before this point,
            // OnDisappearing just unsubscribes and skips the rest of teardown.
            _initialized = true;
        }
        void OnDisappearing(object sender, EventArgs e)
        {
            LogWriter.Instance.Out("Game.OnDisappearing", LogWriter.LogLevel.INFO);
            // The game may already have dropped its local player, so the player subscribed to is kept.
            if (_subscribed != null)
            {
                _subscribed.PropertyChanged -= OnPlayerChanged;
                _subscribed = null;
            }
            // Nothing else to undo if OnAppearing never finished.
            if (!_initialized)
            {
                return;
            }
            _initialized = false;
            _chat.Destroy();
            _zoom.Destroy();

            //ハードウェアキーボードの処理
            if (DeviceHelper.IsMobile() && !WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard)
            {
                DependencyService.Get<IKeyboard>().EndMonitor();
            }
            // ソフトウェアキーボードの初期設定に戻す
            if (DependencyService.Get<IKeyboard>() != null)
            {
                // Puts the keyboard back to None, whichever mode OnAppearing chose.
                DependencyService.Get<IKeyboard>().KeyboardMode = KeyboardMode.None;
            }
            if (WeatherTypingConfig.Instance.IsDisplayKeyArray)
            {
                _keyarray.Show(false);
            }

            // Emptied so the next OnAppearing starts from a clean set of elements.
            _layoutCondition.Clear();
        }
        void OnSizeChanged(object sender, EventArgs e)
        {
            _layoutCondition.SizeChanged(Width, Height, false);
        }



        //カーソル処理
        private void OnPlayerChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Player.CompositeString))
            {
                var frame = _alphabet.ContainerFromItem(WeatherTypingApplication.Instance.GetLocalPlayer()) as Frame;
                if (frame == null) return;
                var con = frame.Content;
            }
        }

        private void OnSplitterUpdate(object sender, EventArgs e)
        {
            // Passes the Game element and the key "Game" to the size manager.
            WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(Game, "Game");
        }


        public void OnChat(object sender, EventArgs e)
        {
            if (_zoom.IsOpen) _zoom.Show(false);
            // Opening chat closes zoom first (see OnZoom), so only one panel is open at a time.
            _chat.Show(!_chat.IsOpen);
        }

        public void OnKeyArray(object sender, EventArgs e)
        {
            _keyarray.Show(!_keyarray.IsOpen);
            // Saved so the next OnAppearing shows the key array again when it was left open.
            WeatherTypingConfig.Instance.IsDisplayKeyArray = _keyarray.IsOpen;
        }

        public bool IsShowZoom { get { return true; } }

        public void OnZoom(object sender, EventArgs e)
        {
            if (_chat.IsOpen) _chat.Show(false);
            // Opening zoom closes chat first, the mirror of OnChat.
            _zoom.Show(!_zoom.IsOpen);
        }
    }
}
