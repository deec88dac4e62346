/*
 * Code-behind for the WPF page where the player picks a connection method and edits rules before a
 * game starts. It keeps one shared instance, so its sub-pages and their state survive leaving and
 * coming back. It builds a fixed set of PageRuleDetail sub-pages, keyed by name, and shows them
 * through a stack in the _detail frame. The top of the stack is Current. The Start, Back, Rule and
 * error properties are worked out from Current and Processing, and they are re-raised whenever the
 * stack or a child page changes. OnCommand runs the main flow: Back cancels the top page and pops
 * it, and leaves the page once the stack is empty. Start saves and commits the top page, then
 * either returns to the page below or starts the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using System.ComponentModel;
using com.garvilin.WeatherTyping.game;
using System.Collections.ObjectModel;
using CommonWT = com.garvilin.WeatherTyping.Resources.CommonWT;

namespace com.garvilin.WeatherTyping.view
{
    public partial class PageMode : PageBase, INotifyPropertyChanged, IKeyboardListener
    {
        public enum Command
        {
            Start,
            AutoStart,
            Back,
            Rule
        }

        /// <summary>
        /// Raised for the derived properties below, so the bindings re-read them when the stack,
        /// Processing or Error change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Page Title
        public System.Uri PageTitle { get { switch (WeatherTypingApplication.Instance.GetGameMode()) {
                // Each known game mode maps to a localized image file name under the application's
                // Image folder. Any other mode has no title image.
                case WeatherTypingApplication.GameMode.Single: return new Uri("pack://application:,,,/Image/" + ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ImageSingle"));
                case WeatherTypingApplication.GameMode.Buttle: return new Uri("pack://application:,,,/Image/" + ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ImageBattle"));
                case WeatherTypingApplication.GameMode.CPU: return new Uri("pack://application:,,,/Image/" + ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ImageCPU"));
                default: return null;
                } } }

        // Connect Method
        public class ConnectMethod
        {
            public string Name { get; set; }
            public string Label { get; set; }
            /// <summary>
            /// Returning Label lets a list that renders items through ToString show the localized
            /// text rather than the type name.
            /// </summary>
            public override string ToString()
            {
                return Label;
            }
        }

        /// <summary>
        /// The Name of each entry must be a key of _pages, because OnConnectChanged and NavigateTo
        /// look pages up by that name.
        /// </summary>
        public ObservableCollection<ConnectMethod> ConnectMethods { get; set; }

        /// <summary>
        /// Every sub-page is created once, in the constructor, and is reused on each navigation, so
        /// a page's edits persist until it saves or cancels them.
        /// </summary>
        Dictionary<string, PageRuleDetail> _pages = new Dictionary<string, PageRuleDetail>();
        /// <summary>
        /// The bottom entry is the page for the chosen connection method. The Rule button can push
        /// EditRule on top of it, so the stack holds one or two pages in the flows shown here.
        /// </summary>
        Stack<PageRuleDetail> _pageStack = new Stack<PageRuleDetail>();
        /// <summary>
        /// Page to return to when Back empties the stack. It is replaced on every Instance call.
        /// </summary>
        private Page _prev;
        /// <summary>
        /// Private because pages are obtained through Instance. The constructor runs only when
        /// recreate is true.
        /// </summary>
        private PageMode()
        {
            // Must run first, because it creates the named controls such as _connectMethod and
            // _detail that the rest of the constructor uses.
            InitializeComponent();

            DataContext = this;

            _pages.Add("EditRule", new PageRuleEditRule(this));
            _pages.Add("Internet", new PageRuleInternet(this));
            _pages.Add("Lan", new PageRuleLan(this));
            _pages.Add("Lobby", new PageRuleLobby(this));
            _pages.Add("Chat", new PageRuleChat(this));
            _pages.Add("Guide", new PageRuleGuide(this));

            // Battle mode offers three connection methods, Replay and every other mode offer only
            // EditRule with a mode-specific label, and selecting an item chooses the first
            // sub-page.
            if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Buttle)
            {
                ConnectMethods = new ObservableCollection<ConnectMethod>() {
                     new ConnectMethod() { Name = "Internet", Label = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodInternet") },
                     new ConnectMethod() { Name = "Lan", Label = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodLan") },
                     new ConnectMethod() { Name = "Lobby", Label = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodLobby") }};
                // The saved method is restored only when exactly one entry matches it. For
                // example, an empty or unknown saved name matches none, so no item is selected and
                // the Guide page is shown instead.
                var _selected = ConnectMethods.Where(x => x.Name == WeatherTypingConfig.Instance.ConnectMethod);
                if( _selected.Count() == 1)
                {
                    _connectMethod.SelectedItem = _selected.First();
                }
                else
                {
                    NavigateTo("Guide", true);
                }
            }
            else if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay)
            {
                ConnectMethods = new ObservableCollection<ConnectMethod>() {
                     new ConnectMethod() { Name = "EditRule", Label = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodReplay") }};
                _connectMethod.SelectedItem = ConnectMethods.Where(x => { return x.Name == "EditRule"; }).First();
            }
            else
            {
                ConnectMethods = new ObservableCollection<ConnectMethod>() {
                     new ConnectMethod() { Name = "EditRule", Label = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodNo") }};
                _connectMethod.SelectedItem = ConnectMethods.Where(x => { return x.Name == "EditRule"; }).First();
            }
        }

        // Page初期化
        public static PageMode Instance(bool recreate, Page prev)
        {
            // The first call must pass true: with recreate false, _instance is read before it is
            // ever assigned and would be null.
            if (recreate)
            {
                _instance = new PageMode();
            }
            else if (_instance._pageStack.Count() > 0)
            {
                // When the page is reused, the top sub-page is re-initialized so it reflects
                // current settings. The rest of the stack is kept.
                _instance._pageStack.Peek().Init();
            }
            _instance._prev = prev;
            return _instance;
        }

        // Page生成用：ページ保持の為singleton
        private static PageMode _instance;
        public PageRuleDetail GetPage(string page)
        {
            // Throws KeyNotFoundException for names other than the six added in the constructor.
            return _pages[page];
        }

        public PageRuleDetail Current
        {
            get
            {
                // Null whenever the stack is empty, which the properties below treat as nothing
                // selected.
                if (_pageStack.Count() == 0)
                {
                    return null;
                }
                return _pageStack.Peek();
            }
        }

        /// <summary>
        /// A child page's change can alter its Check result or what the page shows, so every
        /// property that depends on Current is re-announced.
        /// </summary>
        private void OnChildChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabledStart"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleStart"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleRule"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleError"));
                PropertyChanged(this, new PropertyChangedEventArgs("Error"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleCancel"));
            }
        }

        public bool OnKey(int key)
        {
            // Only these three codes map to commands. Every key, mapped or not, returns true.
            switch (key)
            {
                case 217:
                    OnCommand(Command.Rule);
                    break;
                case 402:
                    OnCommand(Command.Start);
                    break;
                case 407:
                    OnCommand(Command.Back);
                    break;
            }
            return true;
        }

        private bool _processing = false;
        /// <summary>
        /// Set to true while a command runs and reset in a finally block, so Start and Cancel stay
        /// disabled during the command and are enabled again even if it returns early or throws.
        /// </summary>
        public bool Processing {
            get { return _processing; }
            set
            {
                _processing = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsEnabledStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsEnabledCancel"));
                }
            }
    }

        /// <summary>
        /// Start is enabled only when a page is shown, that page's Check passes, and no command is
        /// running.
        /// </summary>
        public bool IsEnabledStart
        {
            get
            {
                if (Current == null)
                {
                    return false;
                }
                if (!Current.Check())
                {
                    return false;
                }
                if (Processing)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Start appears only on the rule editor. The Rule button, below, appears on the other
        /// pages.
        /// </summary>
        public bool IsVisibleStart
        {
            get
            {
                if (Current == null)
                {
                    return false;
                }
                return (Current is PageRuleEditRule);
            }
        }

        public bool IsEnabledCancel
        {
            get
            {
                if (Processing)
                {
                    return false;
                }
                return true;
            }
        }
        public bool IsVisibleCancel
        {
            get
            {
                return true;
            }
        }

        public bool IsVisibleRule
        {
            get
            {
                if (Current == null)
                {
                    return false;
                }
                return !(Current is PageRuleEditRule);
            }
        }

        /// <summary>
        /// True also when Current is null, because the is-tests are false for null. Only the Chat
        /// and Guide pages hide the error area.
        /// </summary>
        public virtual bool IsVisibleError
        {
            get
            {
                return !(Current is PageRuleChat) && !(Current is PageRuleGuide);
            }
        }
        string _error;
        /// <summary>
        /// NavigateTo and NavigateBack clear this to null, so an error from one sub-page is not
        /// shown on the next.
        /// </summary>
        public virtual string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleError"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Error"));
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return _connectMethod.SelectedItem != null;
            }
        }
        private void OnClickEnter(object sender, RoutedEventArgs e)
        {
            // Moving focus to the button first makes any control that writes its binding when it
            // loses focus push its value before Start reads the page.
            _commitButton.Focus();
            OnCommand(Command.Start);
        }

        private void OnClickBack(object sender, RoutedEventArgs e)
        {
            _cancel.Focus();
            OnCommand(Command.Back);
        }

        private void OnClickRule(object sender, RoutedEventArgs e)
        {
            WeatherTypingApplication.Instance.PlaySound("click");
            NavigateTo("EditRule", false);
        }

        /// <summary>
        /// The page being left is saved without committing (Save(false)). The newly selected
        /// method's page then replaces the whole stack, and its name is stored in the config. Any
        /// exception is logged and passed to the application's error handler rather than rethrown.
        /// </summary>
        private void OnConnectChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.RemovedItems.Count == 1)
                {
                    ConnectMethod removed = e.RemovedItems[0] as ConnectMethod;
                    GetPage(removed.Name).Save(false);
                }
                if (e.AddedItems.Count == 1)
                {
                    ConnectMethod added = e.AddedItems[0] as ConnectMethod;
                    NavigateTo(added.Name, true);
                    WeatherTypingConfig.Instance.ConnectMethod = added.Name;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("PageMode: Save error[" + ex.Message + "]", LogWriter.LogLevel.ERROR);
                WeatherTypingApplication.Instance.OnError(ex.Message);
            }
        }

        public void OnCommand(Command command)
        {
            try
            {
                switch (command)
                {
                    case Command.Back:
                        WeatherTypingApplication.Instance.PlaySound("click");
                        try
                        {
                            Processing = true;
                            // A Cancel that returns false keeps the user on the page. The early
                            // return still runs the finally block, which clears Processing.
                            if (Current != null)
                            {
                                if (!Current.Cancel())
                                {
                                    return;
                                }
                            }
                            // NavigateBack returns null once the pop empties the stack. For
                            // example, with Lan and EditRule on the stack, Back shows Lan again. A
                            // second Back tears down the client, resets the game mode to None and
                            // returns to _prev.
                            if (NavigateBack() == null)
                            {
                                WeatherTypingApplication.Instance.DestroyClient(WeatherTypingApplication.Instance.WTClient);
                                WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.None);
                                WeatherTypingApplication.Instance.Navigate(_prev);
                            }
                        }
                        finally
                        {
                            Processing = false;
                        }
                        break;
                    case Command.Start:
                        try
                        {
                            Processing = true;
                            if (Current != null)
                            {
                                // The page is saved with commit true before Commit is asked, and a
                                // failed Commit stops the command before anything starts.
                                Current.Save(true);
                                if (!Current.Commit())
                                {
                                    return;
                                }
                            }
                            bool doStart = false;
                            // The game starts only from an EditRule that is alone on the stack.
                            // For example, EditRule pushed over Lan by the Rule button gives a
                            // count of 2, so Start just returns to Lan. From a non-EditRule page,
                            // Start only saves and commits.
                            if (Current is PageRuleEditRule)
                            {
                                if (_pageStack.Count() == 1)
                                {
                                    doStart = true;
                                }
                                else
                                {
                                    NavigateBack();
                                }
                            }
                            if (doStart)
                            {
                                WeatherTypingApplication.Instance.PlaySound("click");
                                if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Buttle
                                    && _connectMethod.SelectedItem != null)
                                {
                                    // The selected index is read from the list because
                                    // ConnectMethods holds the items in the same order.
                                    WeatherTypingConfig.Instance.ConnectMethod = ConnectMethods[_connectMethod.SelectedIndex].Name;
                                }

                                // ProcessLocal is async void, so it returns here at its first
                                // await that has not finished. Start can therefore run before
                                // StartLobby completes, and exceptions raised after that point do
                                // not reach this catch.
                                ProcessLocal();
                                WeatherTypingApplication.Instance.Start();
                            }
                        }
                        finally
                        {
                            Processing = false;
                        }
                        break;
                    // Unlike Start, this skips Save, Commit and ProcessLocal and starts directly.
                    case Command.AutoStart:
                        try
                        {
                            WeatherTypingApplication.Instance.PlaySound("click");
                            Processing = true;
                            if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Buttle
                                    && _connectMethod.SelectedItem != null)
                            {
                                WeatherTypingConfig.Instance.ConnectMethod = ConnectMethods[_connectMethod.SelectedIndex].Name;
                            }
                            WeatherTypingApplication.Instance.Start();
                        }
                        finally
                        {
                            Processing = false;
                        }
                        break;
                    case Command.Rule:
                        // Rule opens the editor only from a non-editor page that reports no
                        // pending edit.
                        if (!(Current is PageRuleEditRule) && !Current.IsEdit())
                        {
                            OnClickRule(null, null);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("PageMode: OnCommand error[" + ex.Message + "]", LogWriter.LogLevel.ERROR);
                WeatherTypingApplication.Instance.OnError(ex.Message);
            }
        }

        /// <summary>
        /// Pops the top page. If another page is below it, that page is re-initialized, shown and
        /// announced, and then returned. Otherwise null is returned and the stack is left empty.
        /// </summary>
        public Page NavigateBack()
        {
            if (_pageStack.Count > 0)
            {
                _pageStack.Pop();
                if (_pageStack.Count > 0)
                {
                    Error = null;
                    PageRuleDetail page = _pageStack.Peek();
                    page.Init();
                    _detail.Navigate(page);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Current"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsEnabledStart"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleStart"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleRule"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleError"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleCancel"));
                    }
                    return page;
                }
            }
            return null;
        }
        public void NavigateTo(string name, bool clearstack)
        {
            // When the stack is replaced, the outgoing page is cancelled first. Its result is
            // ignored here, unlike in Back.
            if (clearstack && (Current != null))
            {
                Current.Cancel();
            }
            Error = null;
            PageRuleDetail page = _pages[name];
            if (clearstack)
            {
                _pageStack.Clear();
            }
            // With clearstack false the new page goes on top, so NavigateBack can later return to
            // the page underneath.
            _pageStack.Push(page);
            _detail.Navigate(page);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Current"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabledStart"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleStart"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleRule"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleError"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleCancel"));
            }
            // Subscribing before Init lets changes raised during Init reach OnChildChanged.
            page.PropertyChanged += OnChildChanged;
            page.Init();
        }

        private async void ProcessLocal()
        {
            // In battle mode nothing is set up here. For the other modes, a client backed by
            // LobbyClientLocal is created and configured as a local, LAN-flagged session with no
            // lobby host, port 0, no port opening and the configured player name and color, and
            // then its lobby is started.
            if (WeatherTypingApplication.Instance.GetGameMode() != WeatherTypingApplication.GameMode.Buttle)
            {
                WeatherTypingApplication.Instance.InitClient(null, new LobbyClientLocal(), null);
                // These writes go to the WTClient that exists after InitClient, so they must come
                // after that call.
                WeatherTypingApplication.Instance.WTClient.OnReceive = WeatherTypingApplication.Instance.OnReceive;
                WeatherTypingApplication.Instance.WTClient.Connection = P2PClient.ConnectionType.LOCAL;
                WeatherTypingApplication.Instance.WTClient.IsLan = true;
                WeatherTypingApplication.Instance.WTClient.AppName = "WeatherTyping";
                WeatherTypingApplication.Instance.WTClient.AppVersion = WeatherTypingApplication.Instance.GetVersion().GetVersion();
                WeatherTypingApplication.Instance.WTClient.RoomName = "Weather Typing";
                WeatherTypingApplication.Instance.WTClient.HttpAccessor = WeatherTypingApplication.Instance.Http;

                WeatherTypingApplication.Instance.WTClient.LobbyHost = "";
                WeatherTypingApplication.Instance.WTClient.LobbyPort = 0;
                WeatherTypingApplication.Instance.WTClient.PlayerName = WeatherTypingConfig.Instance.PlayerName;
                WeatherTypingApplication.Instance.WTClient.PlayerPassword = "";
                WeatherTypingApplication.Instance.WTClient.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
                WeatherTypingApplication.Instance.WTClient.PlayerStatus = "";
                WeatherTypingApplication.Instance.WTClient.PlayerInfo = "";
                WeatherTypingApplication.Instance.WTClient.HostName = "";
                WeatherTypingApplication.Instance.WTClient.OpenPort = P2PClient.OpenPortMode.NO;
                await WeatherTypingApplication.Instance.WTClient.StartLobby();
            }
        }

    }
}
