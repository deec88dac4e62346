/*
 * Singleton main page that hosts the connection detail pages in the _detail frame and tracks them
 * on a stack whose top is Current. The constructor builds one instance of each detail page keyed
 * by name and a list of three connect methods. Choosing a method saves the page being left,
 * navigates to the chosen page with a cleared stack and stores the choice in LobbyConfig.
 * Navigation, cancel and key handling all go through NavigateTo and NavigateBack, which re-raise
 * the change notifications that the bound XAML reads for the cancel button and for the visibility
 * of the mode and error areas.
 */
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;
using com.garvilin.Lobby.view;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Lobby
{
    public partial class PageMain : PageBase, System.ComponentModel.INotifyPropertyChanged, com.garvilin.Common.UI.IKeyboardListener
    {
        private string _error;
        /// <summary>
        /// One PageDetail per name, created once in the constructor; NavigateTo and GetPage throw
        /// KeyNotFoundException for any other name.
        /// </summary>
        private Dictionary<string, PageDetail> _pages = new Dictionary<string, PageDetail>();
        /// <summary>
        /// Navigation history whose top is the page shown; NavigateTo with clearstack leaves a
        /// single page on it.
        /// </summary>
        private Stack<com.garvilin.Lobby.view.PageDetail> _pageStack = new Stack<PageDetail>();
        private static PageMain _instance = null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ConnectMethod> ConnectMethods { get; set; }

        public PageDetail GetPage(string page)
        {
            return _pages[page];
        }

        public PageDetail Current
        {
            get
            {
                // An empty stack yields null, which the visibility properties treat as neither
                // chat nor guide.
                if (_pageStack.Count() == 0) return null;
                return _pageStack.Peek();
            }
        }

        public virtual string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                // IsVisibleError is raised together with Error so bindings on both refresh after a
                // new message.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleError"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Error"));
                }
            }
        }

        public virtual bool IsVisibleMode
        {
            get
            {
                // The mode selector is hidden only while the chat page is on top.
                if (Current is PageChat) return false;
                return true;
            }
        }

        public virtual bool IsVisibleError
        {
            get
            {
                // Errors are hidden on the chat and guide pages; with no page on the stack they
                // stay visible.
                if (Current is PageChat) return false;
                if (Current is PageGuide) return false;
                return true;
            }
        }

        public string CancelButton
        {
            get
            {
                return ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ButtonCancel");
            }
        }

        public class ConnectMethod
        {
            public string Name { get; set; }
            public string Label { get; set; }
            public override string ToString()
            {
                return Label;
            }
        }

        public static void Reconstruct()
        {
            // Drops the cached page so the next Instance call builds a fresh one with new detail
            // pages and labels.
            _instance = null;
        }

        public static PageMain Instance()
        {
            if (_instance == null)
            {
                // Created on the first call and reused until Reconstruct clears it.
                _instance = new PageMain();
            }
            return _instance;
        }

        private PageMain()
        {
            InitializeComponent();

            // Binding to itself lets the XAML read Error, Current, CancelButton and the visibility
            // flags directly.
            DataContext = this;

            _pages.Add("Internet", new PageInternet(this));
            _pages.Add("Lan", new PageLan(this));
            _pages.Add("Lobby", new PageLobby(this));
            _pages.Add("Chat", new PageChat(this));
            _pages.Add("Guide", new PageGuide(this));

            // Only Internet, Lan and Lobby can be selected; Chat and Guide are reached only
            // through NavigateTo.
            this.ConnectMethods = new ObservableCollection<ConnectMethod>
            {
                new ConnectMethod{ Name = "Internet", Label=  ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectMethodInternet") },
                new ConnectMethod{ Name = "Lan", Label=  ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectMethodLan") },
                new ConnectMethod{ Name = "Lobby", Label=  ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectMethodLobby") }
            };
            // The saved method is selected only when exactly one entry matches; an unknown or
            // empty setting shows the guide page with a cleared stack.
            var methods = ConnectMethods.Where(x => x.Name == LobbyConfig.Instance.ConnectMethod);
            if (methods.Count() == 1)
            {
                _connectMethod.SelectedItem = methods.First();
            }
            else
            {
                NavigateTo("Guide", true);
            }
        }

        public Page NavigateBack()
        {
            if (_pageStack.Count > 0)
            {
                // The top page is discarded without Cancel; OnCancel cancels it before calling
                // here.
                _pageStack.Pop();
                // If a page remains, it is re-initialized and shown: with Lan under Lobby, Lobby
                // is popped and Lan is returned. If nothing remains, null is returned and the
                // frame keeps showing the popped page.
                if (_pageStack.Count > 0)
                {
                    Error = null;
                    var page = _pageStack.Peek();
                    page.Init();
                    _detail.Navigate(page);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Current"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CancelButton"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsCancelEnabled"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleMode"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleError"));
                    }
                    return page;
                }
            }
            return null;
        }

        public void NavigateTo(string name, bool clearstack)
        {
            // The old top page is cancelled only when the stack is reset; a plain push leaves the
            // lower page as it is so NavigateBack can return to it.
            if (clearstack && Current != null) Current.Cancel();
            Error = null;
            PageDetail page = _pages[name];
            if (clearstack)
            {
                _pageStack.Clear();
            }
            _pageStack.Push(page);
            _detail.Navigate(page);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Current"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CancelButton"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsCancelEnabled"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleError"));
            }
            // Child changes are forwarded through OnChildChanged so the cancel and error bindings
            // follow the child's state; Init runs after the page is shown and the notifications
            // are raised.
            page.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnChildChanged);
            page.Init();
        }

        public bool OnKey(int key)
        {
            switch (key)
            {
                // 402 commits and 407 cancels the current page; the chat page ignores 407, and
                // every key, handled or not, returns true.
                case 402:
                    if (Current != null) Current.Commit();
                    break;
                case 407:
                    if (Current != null && !(Current is PageChat)) Current.Cancel();
                    break;
            }
            return true;
        }

        private void OnChildChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Any change on a child, whatever the property name, refreshes these three
                // bindings.
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsVisibleError"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsCancelEnabled"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Error"));
            }
        }

        private void OnConnectChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The page being left is saved first with false, then the new page replaces the
                // whole stack and its name becomes the stored connect method, so the config
                // changes only if NavigateTo succeeds.
                if (e.RemovedItems.Count == 1)
                {
                    ConnectMethod removedMethod = e.RemovedItems[0] as ConnectMethod;
                    GetPage(removedMethod.Name).Save(false);
                }
                if (e.AddedItems.Count == 1)
                {
                    ConnectMethod addedMethod = e.AddedItems[0] as ConnectMethod;
                    NavigateTo(addedMethod.Name, true);
                    LobbyConfig.Instance.ConnectMethod = addedMethod.Name;
                }
            }
            catch (Exception err)
            {
                // Any failure is logged and passed to the main window's error display instead of
                // escaping the selection event.
                com.garvilin.Common.Log.LogWriter.Instance.Out("PageMain: Save error[" + err.Message + "]", com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
                MainWindow.Instance.OnError(err.Message);
            }
        }

        public bool IsCancelEnabled
        {
            get
            {
                // Reads Current, so it needs at least one page on the stack.
                return Current.CanCancel();
            }
        }

        private void OnClickOption(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow.Instance.Navigate(view.PagePreference.Instance());
        }

        private void OnCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Current != null)
            {
                // A page that returns false from Cancel stays shown; otherwise the previous page
                // comes back, or, if it was the last page, the stack empties and the frame is left
                // as it is.
                if (!Current.Cancel()) return;
            }
            this.NavigateBack();
        }
    }
}
