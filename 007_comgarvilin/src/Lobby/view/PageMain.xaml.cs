/*
 * Hosts the connection-method chooser. Three ConnectMethod entries each own a PageConnect subpage,
 * and only the selected one sits in _content at a time. Open switches between them: it saves and
 * hides the outgoing page, shows and initialises the incoming one, and records the choice in
 * LobbyConfig so OnAppearing can restore it later. Keys arrive through OnKey, where an open
 * proxy-auth dialog takes precedence, Enter commits the shown subpage and Escape goes through
 * OnCancel back to the title page. Instance hands out one shared page until Reconstruct drops it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Windows;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.view;
using com.garvilin.Common.Net;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageMain : ContentPage, IKeyboardListener, IAuth
    {
        /// <summary>
        /// Row model for one connection choice; only IsSelected raises PropertyChanged, so bound
        /// views see later changes to that property alone.
        /// </summary>
        public class ConnectMethod : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public string ID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public PageConnect Page { get; set; }
            private bool _isSelected;
            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    _isSelected = value;
                    // Raised on every set, even when the new value equals the old one.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
        private static PageMain _instance = null;
        public ObservableCollection<ConnectMethod> ConnectMethods { get; set; }
        public ConnectMethod Current { get; set; }

        private DelegateCommand _cancelCommand;
        /// <summary>
        /// Drops the shared page so the next Instance call builds a fresh one with new subpages.
        /// </summary>
        public static void Reconstruct()
        {
            _instance = null;
        }

        /// <summary>
        /// Creates the shared page on first call and returns that same object until Reconstruct
        /// clears it.
        /// </summary>
        public static PageMain Instance()
        {
            if (_instance == null)
            {
                _instance = new PageMain();
            }
            return _instance;
        }

        public ProxyAuth GetProxyAuth()
        {
            return _proxyAuth;
        }

        /// <summary>
        /// Built on first access and reused; CanCancel always returns true, so the command is
        /// always enabled.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(OnCancel, CanCancel);
                }
                return _cancelCommand;
            }
        }
        private LayoutConditionManager _layoutCondition = new LayoutConditionManager();
        public PageMain()
        {
            InitializeComponent();

            // Each subpage gets this page as ParentPage. Name comes from localized resources and
            // is the value that Open, the switch buttons and the saved config all match on.
            ConnectMethods = new ObservableCollection<ConnectMethod>()
            {
                new ConnectMethod()
                {
                    ID = "Internet",
                    Name = ResourceManager.Instance.GetString("ConnectMethodInternet"),
                    Description = ResourceManager.Instance.GetString("ConnectMethodInternetDetail"),
                    Page = new PageInternet() { ParentPage = this }
                },
                new ConnectMethod()
                {
                    ID = "Lan",
                    Name = ResourceManager.Instance.GetString("ConnectMethodLan"),
                    Description = ResourceManager.Instance.GetString("ConnectMethodLanDetail"),
                    Page = new PageLan() { ParentPage = this }
                },
                new ConnectMethod()
                {
                    ID = "Lobby",
                    Name = ResourceManager.Instance.GetString("ConnectMethodLobby"),
                    Description = ResourceManager.Instance.GetString("ConnectMethodLobbyDetail"),
                    Page = new PageLobby() { ParentPage = this }
                }
            };
            BindingContext = this;
        }

        private async void OnAppearing(object sender, EventArgs e)
        {
            // Matches the saved value against Name, the same text Open stores; if no entry or
            // several entries match, the first method is opened instead.
            var saved = ConnectMethods.Where(x => x.Name == LobbyConfig.Instance.ConnectMethod);
            if (saved.Count() == 1)
            {
                Open(saved.First().Name);
            }
            else
            {
                Open(ConnectMethods.First().Name);
            }
            GameInfo.Instance.UpdateBinding();

            // The help button and panel are registered before SizeChanged runs, so the initial
            // layout pass includes them.
            this._layoutCondition.AddElement(this._help);
            this._layoutCondition.AddElement(this._helpPanel);

            this._cancel.InitLayout(this._layoutCondition);

            this._layoutCondition.SizeChanged(Width, Height);

            #region OSに表示を通知
            // Hides the root and shows it again after 100 ms, producing a fresh visibility change.
            this._root.IsVisible = false;
            await System.Threading.Tasks.Task.Delay(100);
            this._root.IsVisible = true;
            #endregion
        }

        private void OnDisappearing(object sender, EventArgs e)
        {
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            this._layoutCondition.SizeChanged(Width, Height);
        }

        public bool OnKey(int key)
        {
            // While the proxy-auth dialog is open it receives every key, and nothing below runs.
            if(this._proxyAuth.IsOpen)
            {
                this._proxyAuth.OnKey(key);
                return true;
            }

            switch (key)
            {
                case Common.IO.KeyCode.Enter:   // OK
                    // Enter goes to the first child of _content, which Open keeps as the current
                    // subpage.
                    if (this._content.Children.Count > 0)
                    {
                        (this._content.Children.First() as PageConnect).OnCommit(null);
                    }
                    break;
                case Common.IO.KeyCode.Escape:   // BACK
                    this.OnCancel(null);
                    break;
            }
            // Every key is reported as handled, including keys with no case.
            return true;
        }

        public bool OnComposing(string text)
        {
            return false;
        }

        public bool OnCommit(string text)
        {
            return false;
        }

        /// <summary>
        /// The button text must equal one ConnectMethod's Name for Open to find it.
        /// </summary>
        private void OnCurrentPageChanged(object sender, EventArgs e)
        {
            Open((sender as Button).Text);
        }

        public void OnHelp(object sender, EventArgs e)
        {
            this._helpPopup.IsOpen = !this._helpPopup.IsOpen;
        }

        private void Open(string name)
        {
            // First throws if no entry has this Name.
            var next = this.ConnectMethods.Where(x => x.Name == name).First();
            // Re-selecting the current method only re-runs OnShow, with no Save, Init or config
            // write.
            if (next == this.Current)
            {
                this.Current.Page.OnShow();
                return;
            }

            // Open popups are closed before the switch; the proxy-auth dialog is dismissed by
            // simulating Escape.
            this._helpPopup.IsOpen = false;
            if (this._proxyAuth.IsOpen)
            {
                this._proxyAuth.OnKey(Common.IO.KeyCode.Escape);
            }

            if (this.Current != null)
            {
                // The outgoing page is saved before it is hidden and removed, so its input is kept
                // across a switch.
                this.Current.Page.Save();
                this.Current.IsSelected = false;
                this.Current.Page.OnHide();
                this._content.Children.Clear();
            }
            this.Current = next;
            this.Current.IsSelected = true;
            // The page is attached to _content first, then OnShow and Init run on it.
            this._content.Children.Add(this.Current.Page);
            this.Current.Page.OnShow();

            this.Current.Page.Init();

            // Storing the name here lets OnAppearing restore this choice next time.
            LobbyConfig.Instance.ConnectMethod = name;

            this.OnPropertyChanged("Current");
        }

        public bool CanCancel(object parameter)
        {
            return true;
        }

        public void OnCancel(object parameter)
        {
            // With the help popup open, Escape or Cancel only closes the popup; a second press
            // leaves the page.
            if (this._helpPopup.IsOpen)
            {
                this._helpPopup.IsOpen = false;
                return;
            }

            if (this.Current != null)
            {
                this.Current.Page.OnHide();
                this._content.Children.Clear();
            }
            // With Current cleared, the next Open treats every method as new and runs its full
            // show path.
            this.Current = null;
            LobbyCS.Navigator.NavigateBack(PageTitle.Instance());
        }
    }

}
