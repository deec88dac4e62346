/*
 * A WPF editor application that allows a single running instance by holding a named mutex. Startup
 * runs the async Initialize, which loads the shared libraries, logging, dependency services,
 * resources, configuration and keys. Exit runs Destroy, which releases the mutex and saves the
 * configuration and keys only if they were read. Destroy can also run during startup, before
 * Shutdown, so it tolerates being called more than once.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Security;
using com.garvilin.CommonWT;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Globalization;
using System.Threading.Tasks;
using com.garvilin.Common;
using com.garvilin.Common.DI;
using com.garvilin.WeatherTyping.plugin;

namespace com.garvilin.WeatherTyping.WTEditor {
    public partial class App : Application {
        /// <summary>
        /// Set to true only after this process owns the mutex; Destroy reads it to decide whether
        /// ReleaseMutex may be called, since releasing a mutex the process does not own throws.
        /// </summary>
        public bool CanRun { get; set; }

        /// <summary>
        /// Becomes true only after ReadConfig finishes, so a failed or refused startup never writes
        /// configuration or keys.
        /// </summary>
        private bool _initConfig;
        /// <summary>
        /// Named, so every process of the editor shares it; ownership marks the running instance.
        /// </summary>
        private Mutex _mutex = new Mutex(false, "GarvilinWTEditor");


        public App() {
            this.CanRun = false;
        }

        private async Task Initialize(string[] args) {
            try {
                // A zero timeout returns at once; false means another process owns the mutex, so
                // this one quits.
                if(this._mutex.WaitOne(0, false) == false) {
                    this.Destroy();
                    this.Shutdown();
                    return;
                }
            }
            catch(AbandonedMutexException) {
                // 複数起動しないので気にしない
            }

            // Also reached when an earlier process abandoned the mutex, because WaitOne then still
            // grants ownership.
            this.CanRun = true;

            CommonWPF.Init();
            CommonWT.CommonWT.Init();
            CommonWTEditor.Init();

            // Without this override, WPF formats bound values with en-US rather than the user's
            // culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name)));

            LogWriter.Instance = new LogWriterFile(Path.Combine(PathManager.GetWritePath(), "WTEditor.log"));
            // Only a first argument of "debug" gives Debug logging; any other argument, or none,
            // gives Warning.
            if(args.Length != 0) {
                if(args[0] == "debug") {
                    LogWriter.Instance.Level = LogWriter.LogLevel.Debug;
                }
                else {
                    LogWriter.Instance.Level = LogWriter.LogLevel.Warning;
                }
            }
            else {
                LogWriter.Instance.Level = LogWriter.LogLevel.Warning;
            }

            // The Weather Typing library asks the Xamarin.Forms dependency service for the plugin
            // loader and for the program's version.
            Xamarin.Forms.Forms.Init();
            Xamarin.Forms.DependencyService.Register<IPluginLoader, PluginLoader>();
            Xamarin.Forms.DependencyService.Register<IAppVersion, AppVersion>();

            try {
                await new ResourceExtractor().ExtractResource();
            }
            catch(Exception ex) {
                LogWriter.Instance.Out("Can't read or write resource " + PathManager.GetWritePath() + ":" + ex.Message, 
                        LogWriter.LogLevel.Warning);
                LogWriter.Instance.StackTrace(ex, LogWriter.LogLevel.Warning);
                this.Destroy();
                this.Shutdown();
                return;
            }

            await WTEditorConfig.Instance.ReadConfig();
            this._initConfig = true;

            KeyManager.Instance.Read();

            // A single argument is taken as the file name, so a lone "debug" is stored here too.
            if(args.Length == 1) {
                WTEditorConfig.Instance.FileName = args[0];
            }
        }

        private void Destroy() {
            if(this.CanRun == false) {
                if(this._mutex != null) {
                    this._mutex.Close();
                    this._mutex = null;
                }
                return;
            }

            // Nulling the field makes a later call, such as OnExit after an early Shutdown, skip
            // the release.
            if(this._mutex != null) {
                this._mutex.ReleaseMutex();
                this._mutex.Close();
                this._mutex = null;
            }

            if(this._initConfig) {
                WTEditorConfig.Instance.WriteConfig();
                KeyManager.Instance.Write();
            }
        }

        /// <summary>
        /// Because this is async void, OnStartup returns to WPF before Initialize completes.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

            await this.Initialize(e.Args);
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
            this.Destroy();
        }
    }
}
