// Stand-in for a real Xamarin.Forms platform on a machine with none. Init does what a platform's
// Forms.Init does, so that Application, pages and XAML work; LoadApplication does what a host
// window does with an application: it shows the main page at the screen's size and tells pages
// when they appear and disappear as the application navigates.
using System;
using Xamarin.Forms;

namespace Headless
{
    public static class HeadlessForms
    {
        private static MainThread _main;
        private static Page _root;
        private static Page _shown;

        /// <summary>
        /// Raised when the application asks to quit.
        /// </summary>
        public static event EventHandler Quit;

        /// <summary>
        /// Raised on the main thread with what a queued action threw; without a handler it is
        /// written to standard error.
        /// </summary>
        public static event Action<Exception> UnhandledException
        {
            add => _main.UnhandledException += value;
            remove => _main.UnhandledException -= value;
        }

        /// <summary>
        /// Starts the main thread and installs the platform. Calling it again does nothing.
        /// </summary>
        public static void Init()
        {
            lock (typeof(HeadlessForms))
            {
                if (_main != null)
                {
                    return;
                }
                _main = new MainThread();
                Device.PlatformServices = new PlatformServices(_main, OnQuit);
                Device.Info = new DeviceInfo();
                Device.SetIdiom(TargetIdiom.Desktop);
                DependencyService.RegisterSingleton<Xamarin.Forms.Internals.ISystemResourcesProvider>(new SystemResourcesProvider());
            }
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it; what it throws is thrown here.
        /// </summary>
        public static void Invoke(Action action) => _main.Invoke(action);

        public static T Invoke<T>(Func<T> func) => _main.Invoke(func);

        /// <summary>
        /// Waits until nothing is queued or running on the main thread (10 s at most); work still
        /// waiting on a timer or I/O does not count. Not to be called on the main thread.
        /// </summary>
        public static bool WaitIdle() => _main.WaitIdle(TimeSpan.FromSeconds(10));

        /// <summary>
        /// Shows the application's main page, follows its navigation and starts it. Runs on the
        /// main thread.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            Invoke(() =>
            {
                application.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        Show(application.MainPage);
                    }
                };
                Show(application.MainPage);
                application.SendStart();
            });
        }

        /// <summary>
        /// Marks the page as shown by a platform, as a platform's renderer does; only then does a
        /// page send its alerts (DisplayAlert) to be answered.
        /// </summary>
        private static void Enable(Page page)
        {
            typeof(VisualElement).GetProperty("IsPlatformEnabled", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.SetValue(page, true);
        }

        internal static void OnQuit()
        {
            Quit?.Invoke(null, EventArgs.Empty);
        }

        private static void Show(Page root)
        {
            if (_root is NavigationPage oldNavigation)
            {
                oldNavigation.Pushed -= OnNavigated;
                oldNavigation.Popped -= OnNavigated;
                oldNavigation.PoppedToRoot -= OnNavigated;
            }
            _root = root;
            if (root is NavigationPage navigation)
            {
                navigation.Pushed += OnNavigated;
                navigation.Popped += OnNavigated;
                navigation.PoppedToRoot += OnNavigated;
            }
            OnNavigated(root, EventArgs.Empty);
        }

        /// <summary>
        /// The shown page is the innermost current page. When it changes, the old one disappears;
        /// the pages down to the new one fill the screen, and then the new one appears.
        /// </summary>
        private static void OnNavigated(object sender, EventArgs e)
        {
            Page page = _root;
            Enable(page);
            page?.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
                Enable(page);
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
            if (page == _shown)
            {
                return;
            }
            _shown?.SendDisappearing();
            _shown = page;
            _root?.SendAppearing();
            page?.SendAppearing();
        }
    }
}
