using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageRanking : ContentPage, IKeyboardListener, IAuth
    {
        private static PageRanking _instance = null;

        public ProxyAuth GetProxyAuth()
        {
            return _proxyAuth;
        }

        public bool IsShowReplay
        {
            get
            {
                if (Current != null)
                {
                    if (Current.ID == "Local")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private DelegateCommand _replayCommand;
        public DelegateCommand ReplayCommand
        {
            get
            {
                if (_replayCommand == null)
                    _replayCommand = new DelegateCommand(OnReplay);

                return _replayCommand;
            }
        }

        private DelegateCommand _importCommand;
        public DelegateCommand ImportCommand
        {
            get
            {
                if (_importCommand == null)
                    _importCommand = new DelegateCommand(OnImport);

                return _importCommand;
            }
        }

        public bool IsShowFilter
        {
            get
            {
                if (Current != null)
                {
                    if (Current.ID == "Local" || Current.ID == "Web")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsShowImport
        {
            get
            {
                if (Current != null)
                {
                    if (Current.ID == "Local")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private DelegateCommand _filterCommand;
        public DelegateCommand FilterCommand
        {
            get
            {
                if (_filterCommand == null)
                    _filterCommand = new DelegateCommand(OnFilter);

                return _filterCommand;
            }
        }

        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new DelegateCommand(OnCancel);

                return _cancelCommand;
            }
        }

        public Upload UploadPopup
        {
            get
            {
                return _upload;
            }
        }

        public Login LoginPopup
        {
            get
            {
                return _login;
            }
        }

        private LayoutConditionManager _layoutCondition = new LayoutConditionManager();


        public ObservableCollection<RankingItem> Menus { get; set; }

        public RankingItem Current { get; set; }

        public static void Reconstruct()
        {
            _instance = null;
        }

        public static PageRanking Instance()
        {
            if (_instance == null)
                _instance = new PageRanking();

            return _instance;
        }

        public PageRanking()
        {
            InitializeComponent();

            Menus = new ObservableCollection<RankingItem>
            {
                new RankingItem() { ID = "Local", Name = ResourceManager.Instance.GetString("RankingMenuLocal"), Page = new PageRankingLocal() { ParentPage = this, }, IsSelected = true },
                new RankingItem() { ID = "Web", Name = ResourceManager.Instance.GetString("RankingMenuWeb"), Page = new PageRankingWeb() { ParentPage = this, } },
                new RankingItem() { ID = "Achievement", Name = ResourceManager.Instance.GetString("RankingMenuAchievement"), Page = new PageRankingAchievement() { ParentPage = this, }}
            };

            this.BindingContext = this;
        }

        async void OnAppearing(object sender, EventArgs e)
        {
            _cancel.InitLayout(_layoutCondition);
            _layoutCondition.SizeChanged(Width, Height, false);

            {
                _root.IsVisible = false;
                await Task.Delay(100);
                _root.IsVisible = true;
            }

            Open(Menus.First().Name);
            this.OnShow();
        }

        void OnDisappearing(object sender, EventArgs e)
        {
            this.OnHide();
        }

        void OnCurrentPageChanged(object sender, EventArgs e)
        {
            this.Open((sender as Button).Text);
        }

        async void Open(string name)
        {
            var next = Menus.Where(x => x.Name == name).First();

            //解除中
            if (_proxyAuth.IsOpen)
            {
                _proxyAuth.OnKey(Common.IO.KeyCode.Escape);
                return;
            }

            //認証中
            if (_login.IsOpen)
            {
                _login.IsOpen = false;
                return;
            }

            //回答転送中
            if (_upload.IsOpen)
            {
                _upload.IsOpen = false;
                return;
            }


            if (Current != null)
            {
                if (!await Current.Page.Cancel())
                    return;

                Current.Page.Destroy(_layoutCondition);

                Current.IsSelected = false;
                _content.Children.Clear();
            }

            Current = next;
            next.IsSelected = true;
            _content.Children.Add(Current.Page);
            await Current.Page.Init(_layoutCondition);

            this.OnPropertyChanged("Current");
            this.OnPropertyChanged("IsShowImport");
            this.OnPropertyChanged("IsShowReplay");
            this.OnPropertyChanged("IsShowFilter");
        }

        public async void OnCancel(object parameter)
        {
            if (Current != null)
            {
                if (!await Current.Page.Cancel())
                    return;

                Current.Page.Destroy(_layoutCondition);

                Current.IsSelected = false;
                _content.Children.Clear();
            }

            Current = null;

            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.NavigateBack(PageTitle.Instance());
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            _layoutCondition.SizeChanged(this.Width, this.Height, false);
        }

        private void OnImport(object parameter)
        {
            Current.Page.OnImport();
        }

        private void OnReplay(object parameter)
        {
            Current.Page.OnReplay();
        }

        private void OnFilter(object parameter)
        {
            Current.Page.OnFilter();
        }


//タイピング
#if true
        public bool OnKey(int key)
        {
            //パスワード暗号化通信中
            if (_proxyAuth.IsOpen)
            {
                _proxyAuth.OnKey(key);
                return true;
            }


            //回答転送中
            if (_upload.IsOpen)
            {
                _upload.OnKey(key);
                return true;
            }

            //認証中
            if (_login.IsOpen)
            {
                _login.OnKey(key);
                return true;
            }


            Current?.Page.OnKey(key);

            //Esc
            if (key == Common.IO.KeyCode.Escape)
            {
                OnCancel(null);
            }

            //現在のシーンで入力を受け付けた場合はtrueを返す
            return true;
        }

        public bool OnComposing(string text)
        {
            return true;
        }

        public bool OnCommit(string text)
        {
            return true;
        }
#endif

        protected void OnShow()
        {
        }

        public void OnHide()
        {
        }
    }

}
