/*
 * Keeps the WPF app to a single running instance through the named mutex "WeatherTyping".
 * OnStartup runs Initialize, which either shuts down a second instance or passes the command-line
 * arguments on and sets CanRun. OnExit runs Destroy, which gives the mutex back.
 */
using System.Threading;
using System.Windows;

namespace WeatherTypingM.WPF
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public bool CanRun { get; set; }
        public System.Collections.Generic.Dictionary<string, string> Parameters { get; private set; }

        private Mutex _mutex = new Mutex(false, "WeatherTyping");

        public App()
        {
            CanRun = false;
        }

        void Initialize(string[] args)
        {
            try
            {
                // A zero timeout tests ownership without blocking; false means another process
                // holds the mutex.
                if (!_mutex.WaitOne(0, false))
                {
                    Destroy();
                    this.Shutdown();
                    return;
                }
                com.garvilin.WeatherTyping.App.NativeParameters = args;
            }
            catch (AbandonedMutexException)
            {
                // 今回は何もしない
            }

            this.CanRun = true;
        }

        void Destroy()
        {
            // Without CanRun this process never owned the mutex, so it only closes the handle,
            // because ReleaseMutex would throw. Setting the field to null makes the later Destroy
            // from OnExit, after Shutdown, do nothing.
            if (!CanRun)
            {
                if (_mutex != null)
                {
                    _mutex.Close();
                    _mutex = null;
                }
                return;
            }

            if (_mutex != null)
            {
                _mutex.ReleaseMutex();
                _mutex.Close();
                _mutex = null;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Initialize(e.Args);
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Destroy();
            base.OnExit(e);
        }
    }
}
