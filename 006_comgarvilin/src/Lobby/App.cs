/*
 * Starts the lobby as a single instance. OnStartup runs Initialize, which claims a named system
 * mutex, registers the common and lobby resource loaders, sets the UI language, opens the log
 * file, reads the lobby config and copies bundled image and sound files to the write path. If the
 * mutex is already owned or extraction fails, Initialize tears down and shuts the application
 * down. OnExit runs Destroy, which releases the mutex and writes the config back only when startup
 * got far enough to set CanRun.
 */
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace com.garvilin.Lobby
{
    // App.xaml の相互作用ロジック
    /// <summary>
    /// App.xaml
    /// </summary>
    public partial class App : Application
    {
        // 排他制御のためのMutex
        private Mutex _mutex = new Mutex(false, "GarvilinLobby");
        /// <summary>
        /// Set to true only once the mutex is held; Destroy uses it to decide whether to release
        /// the mutex and save the config.
        /// </summary>
        public bool CanRun { get; set; }

        /// <summary>
        /// Folder resource keys; each is resolved to a folder name through the resource manager and
        /// created under the write path.
        /// </summary>
        private string[] _resDirs = { "FolderImage", "FolderSound" };
        /// <summary>
        /// Pairs of folder key and file name to extract; every key must also be in _resDirs so the
        /// target folder exists before the file is written.
        /// </summary>
        private List<KeyValuePair<string, string>> _resFiles = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("FolderImage", "lobby.png"),
            new KeyValuePair<string, string>("FolderSound", "keyword.wav"),
            new KeyValuePair<string, string>("FolderSound", "button.wav")
        };

        public App()
        {
            CanRun = false;
        }

        private void Initialize(string[] args)
        {
            try
            {
                // A zero timeout makes this a non-blocking check: false means another holder
                // already owns the mutex, so this instance closes its handle and exits without
                // touching the config.
                if (!_mutex.WaitOne(0, false))
                {
                    Destroy();
                    Shutdown();
                    return;
                }
            }
            catch(AbandonedMutexException)
            {
            }
            // An abandoned mutex is still acquired by the wait, so the exception is ignored and
            // startup continues as owner.
            CanRun = true;
            // The loaders must be registered before ReadConfig and ExtractResource, which resolve
            // resource strings.
            CommonWPF.Init();
            CommonLobby.Init();
            // Makes WPF format bindings with the current culture instead of the default en-US;
            // this metadata override can be made only once per type.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name))
            );
            // The log is opened before extraction so a failed copy can be logged; passing debug as
            // the first argument raises the level from ERROR to DEBUG.
            LogWriter.Instance = new LogWriterFile(Path.Combine(PathManager.GetWritePath(), "Lobby.log"));
            if (args.Count() > 0 && args[0] == "debug") LogWriter.Instance.Level = LogWriter.LogLevel.DEBUG;
            else LogWriter.Instance.Level = LogWriter.LogLevel.ERROR;
            com.garvilin.Lobby.game.LobbyConfig.Instance.ReadConfig();
            // False means an IOException was already logged; Destroy then releases the held mutex
            // and saves the config before the shutdown request.
            if (!ExtractResource())
            {
                Destroy();
                Shutdown();
                return;
            }
        }

        private void Destroy()
        {
            // Without ownership the mutex is only closed, because ReleaseMutex throws for a thread
            // that does not own it.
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
                // Nulling the field lets a later Destroy, such as the one from OnExit after an
                // early Shutdown, skip the release.
                _mutex = null;
            }
            com.garvilin.Lobby.game.LobbyConfig.Instance.WriteConfig();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Initialize(e.Args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            Destroy();
        }

        /// <summary>
        /// Files already present are not overwritten. For a folder name X, the manifest name is
        /// "com.garvilin.Lobby.X.button.wav". Only IOException is reported as false.
        /// </summary>
        private bool ExtractResource()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            try
            {
                foreach(string d in _resDirs)
                {
                    // Folder names come from resource strings, so the created paths follow the
                    // loaded resource set.
                    string dir = Path.Combine(PathManager.GetWritePath(), Common.Resource.ResourceManager.Instance.GetString(CommonLobby.ResourceModule, d));
                    Folder targetDir = new Folder(dir);
                    if(!targetDir.IsExist())
                    {
                        Folder.Create(dir);
                    }
                }
                string[] allFiles = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                foreach(KeyValuePair<string, string> f in _resFiles)
                {
                    string xpath = Path.Combine(PathManager.GetWritePath(), Common.Resource.ResourceManager.Instance.GetString(CommonLobby.ResourceModule, f.Key), f.Value);
                    Common.IO.File targetFile = new Common.IO.File(xpath);
                    // A file already on disk is kept even if the embedded copy differs; only
                    // missing files are written.
                    if(!targetFile.IsExist())
                    {
                        // The manifest name joins the namespace prefix, the resolved folder name
                        // and the file name: if FolderSound resolved to Sound, keyword.wav would
                        // be read from com.garvilin.Lobby.Sound.keyword.wav.
                        using(Stream input = thisAssembly.GetManifestResourceStream("com.garvilin.Lobby." + Common.Resource.ResourceManager.Instance.GetString(CommonLobby.ResourceModule, f.Key) + "." + f.Value))
                        using(Stream output = targetFile.GetOutputStream())
                        {
                            // Copies in 32 KB chunks until Read returns 0 at the end of the
                            // stream.
                            byte[] buf = new byte[32768];
                            int readsize;
                            while((readsize = input.Read(buf, 0, buf.Length)) > 0)
                            {
                                output.Write(buf, 0, readsize);
                            }
                            output.Flush();
                        }
                    }
                }
            }
            catch(IOException err)
            {
                LogWriter.Instance.Out("Can't read or write resource " + PathManager.GetWritePath() + ":" + err.Message, LogWriter.LogLevel.ERROR);
                return false;
            }
            return true;
        }
    }
}
