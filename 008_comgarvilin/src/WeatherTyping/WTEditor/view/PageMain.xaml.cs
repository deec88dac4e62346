/*
 * Main editor page, reached as a singleton through Instance, that owns the collection of tabs and
 * routes menu commands to them. Open selects an existing tab when its content's IsOpen matches,
 * otherwise it adds a tab and awaits the content's Init before selecting it. The toolbar
 * Operations and the Error text come from the selected tab's content, and TabChanged raises
 * PropertyChanged for Operations so bindings follow tab switches. Closing a single tab or the
 * whole editor goes through each content's End, which can veto the close.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// PageMain.xaml の相互作用ロジック
    /// </summary>
    public partial class PageMain : Page, System.ComponentModel.INotifyPropertyChanged
    {
        private DelegateCommand _preferenceCommand;

        public DelegateCommand PreferenceCommand
        {
            get
            {
                if (_preferenceCommand == null)
                {
                    _preferenceCommand = new DelegateCommand(ExecutePreference)
                    {
                        Name = ResourceManager.Instance.GetString("Preference"),
                    };
                }
                return _preferenceCommand;
            }
        }

        private void ExecutePreference(Object parameter)
        {
            // Opens the preferences popup below the button passed as the command parameter.
            _preference.PlacementTarget = parameter as Button;
            _preference.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            _preference.IsOpen = true;
            _preference.SetFocus();
        }

        private DelegateCommand _updateCommand;

        public DelegateCommand UpdateCommand
        {
            get
            {
                if (_updateCommand == null)
                {
                    _updateCommand = new DelegateCommand(ExecuteUpdate)
                    {
                        Name = ResourceManager.Instance.GetString("Update"),
                    };
                }
                return _updateCommand;
            }
        }

        private async void ExecuteUpdate(Object parameter)
        {
            await Update();
        }

        private DelegateCommand _closeTabCommand;

        public DelegateCommand CloseTabCommand
        {
            get
            {
                if (_closeTabCommand == null)
                {
                    _closeTabCommand = new DelegateCommand(ExecuteCloseTab);
                }
                return _closeTabCommand;
            }
        }

        /// <summary>
        /// A null parameter closes the selected tab. Tabs that are not Closable are ignored. When
        /// the selected tab closes, the tab just before it is selected: with tabs A, B, C and C
        /// selected, prev becomes B; closing A leaves prev null. The tab is removed only when its
        /// content's End agrees.
        /// </summary>
        private async void ExecuteCloseTab(Object parameter)
        {
            PageTab page;
            if (parameter == null)
            {
                page = _menu.SelectedItem as PageTab;
            }
            else
            {
                page = parameter as PageTab;
            }
            if (page != null)
            {
                if (!page.Closable)
                {
                    return;
                }
                TabItem prev = null;
                if (_menu.SelectedItem == page)
                {
                    foreach (var tab in Tabs)
                    {
                        if (tab == page)
                        {
                            break;
                        }
                        prev = tab;
                    }
                }

                if (await page.PageContent.End())
                {
                    if (prev != null)
                    {
                        _menu.SelectedItem = prev;
                    }
                    Tabs.Remove(page);
                }
            }
        }

        public ObservableCollection<PageTab> Tabs
        {
            get;
            set;
        }

        private static PageMain _instance = null;
        public static void Reconstruct()
        {
            // The next call to Instance builds a fresh page.
            _instance = null;
        }
        public static PageMain Instance()
        {
            if (_instance == null)
                _instance = new PageMain();

            return _instance;
        }

        public PageMain()
        {
            InitializeComponent();
            DataContext = this;
            Init();
        }

        /// <summary>
        /// Runs as async void from the constructor, so the constructor can return before this work
        /// finishes.
        /// </summary>
        private async void Init()
        {
            Tabs = new ObservableCollection<PageTab>();
            await Open(new PageSummary());
            // The summary tab is always the first tab.
            _menu.SelectedItem = Tabs.First();
            AddHandler(ClosableTabItem.CloseEvent, new System.Windows.RoutedEventHandler(OnCloseTab));
            if (WTEditorConfig.Instance.FileName != null)
            {
                // The input method named on the command line opens in its own tab.
                var im = InputMethodFactory.InputMethods.Where(x => x.Path.Name == WTEditorConfig.Instance.FileName).FirstOrDefault();
                if (im != null)
                {
                    await Open(new PageIMEEdit { InputMethodSource = im as InputMethodLocal });
                }
            }
        }

        public string Error
        {
            get
            {
                // Reads the error text of the selected tab's content.
                return (_menu.SelectedItem as PageTab).PageContent.Error;
            }
        }

        public ObservableCollection<DelegateCommand> Operations
        {
            get
            {
                // Returns null while no tab is selected.
                if (_menu.SelectedItem == null)
                {
                    return null;
                }
                return (_menu.SelectedItem as PageTab).PageContent.Operations;
            }
        }

        public async Task Open(PageContent page)
        {
            // Reuses an existing tab for content that is already open instead of adding a
            // duplicate.
            foreach (var tab in Tabs)
            {
                if (tab.PageContent.IsOpen(page))
                {
                    _menu.SelectedItem = tab;
                    return;
                }
            }

            PageTab tab_new = new PageTab(this, page);
            Tabs.Add(tab_new);

            await page.Init();
            _menu.SelectedItem = tab_new;
        }

        public async Task Update()
        {
            // Tabs refresh one after another, each awaited before the next.
            foreach (var tab in Tabs)
            {
                await tab.PageContent.Update();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void TabChanged(object sender, SelectionChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Operations"));
        }

        public void OnCloseTab(object source, System.Windows.RoutedEventArgs args)
        {
            PageTab tab = args.OriginalSource as PageTab;
            ExecuteCloseTab(tab);
        }

        /// <summary>
        /// Stops at the first tab whose End refuses; tabs checked before it have already run their
        /// End, and no tab is removed here.
        /// </summary>
        public async Task<bool> End()
        {
            foreach (var tab in Tabs)
            {
                if (!await tab.PageContent.End())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
