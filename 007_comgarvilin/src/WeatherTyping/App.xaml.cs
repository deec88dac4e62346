/*
 * The Xamarin.Forms application class. The constructor shows an empty main page, and OnStart runs
 * Initialize. Initialize brings up the shared libraries, parses NativeParameters into Parameters,
 * prepares the write folder and the log file, extracts resources, reads both configuration files
 * and finally initializes MainPage. If resource extraction or config reading throws, the error is
 * logged, MainPage is destroyed and initialization stops. A static flag makes a repeated OnStart
 * destroy the page before initializing again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System.Collections.Generic;
using com.garvilin.Common.Util;
using Object = System.Object;
using Type = System.Type;
using com.garvilin.Common.UI;
using com.garvilin.CommonWT;
using com.garvilin.CommonLobby;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.view;

namespace com.garvilin.WeatherTyping
{
    public partial class App : Application
    {
        /// <summary>
        /// Raw arguments supplied before start. The empty default lets parsing run when there are
        /// none.
        /// </summary>
        public static string[] NativeParameters { get; set; } = new string[0];
        public Dictionary<string, string> Parameters { get; private set; }
        public bool IsNativeInitialized { get; set; }
        /// <summary>
        /// Set after OnStart finishes Initialize. A later OnStart uses it to tear down the page
        /// first.
        /// </summary>
        private static bool _initialize = false;

        public App ()
        {
            InitializeComponent();
            MainPage = new MainPage(PageEmpty.Instance());
        }

        public async Task Initialize()
        {
            Common.Common.Init();
            CommonWT.CommonWT.Init();
            CommonLobby.CommonLobby.Init();
            // Must run before anything reads Parameters, because ProcCommandline creates that
            // dictionary.
            ProcCommandline(NativeParameters);

            Hosts.ServerName = Parameters.ContainsKey("server") ? Parameters["server"] : "garvilin.example";

            await PathManager.InitFolder();
            if (await PathManager.GetWriteFolder().IsExist("WeatherTyping.log"))
            {
                // The previous log is deleted so each start begins with an empty log file.
                await (await PathManager.GetWriteFolder().GetFile("WeatherTyping.log", false)).Delete();
            }

            LogWriter.Instance = new LogWriterFile(await PathManager.GetWriteFolder().GetFile("WeatherTyping.log", true));
            // A /debug switch turns on verbose logging whether or not it has a value; otherwise
            // only errors are logged.
            if (Parameters.ContainsKey("debug"))
            {
                LogWriter.Instance.Level = LogWriter.LogLevel.Verbose;
            }
            else
            {
                LogWriter.Instance.Level = LogWriter.LogLevel.Error;
            }

            try
            {
                await new ResourceExtractor().ExtractResource();
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("Can't read or write resource " + PathManager.GetWriteFolder().PathName + ":" + e.Message, LogWriter.LogLevel.Error);
                LogWriter.Instance.StackTrace(e, LogWriter.LogLevel.Error);
                await Destroy();
                return;
            }

            try
            {
                await WeatherTypingConfig.Instance.ReadConfig();
                await Lobby.game.LobbyConfig.Instance.ReadConfig();
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("Read config error: " + e.Message, LogWriter.LogLevel.Error);
                LogWriter.Instance.Out("Read config error: " + e.StackTrace, LogWriter.LogLevel.Error);
                await Destroy();
                return;
            }
            // Reached only when resources and both configs loaded without an exception.
            await (MainPage as MainPage).Init();
        }

        private async Task Destroy()
        {
            await (MainPage as MainPage).Destroy();
        }

        protected override async void OnStart()
        {
            // Handle when your app starts
            if (_initialize)
            {
                await Destroy();
                _initialize = false;
            }
            await Initialize();
            _initialize = true;
            LogWriter.Instance.Out("App.onStart", LogWriter.LogLevel.Info);
        }

        protected override void OnSleep()
        {
            // The writer is created only inside Initialize, so it can still be null here.
            LogWriter.Instance?.Out("App.OnSleep", LogWriter.LogLevel.Info);
        }

        protected override void OnResume()
        {
            LogWriter.Instance?.Out("App.OnResume", LogWriter.LogLevel.Info);
        }

        private void ProcCommandline(string[] args)
        {
            Parameters = new Dictionary<string, string>();

            // A lone argument ending in "." plus the ReplayExt resource string is taken as a
            // replay file, and no switches are parsed.
            if (args.Length == 1 && args[0].EndsWith("." + ResourceManager.Instance.GetString("ReplayExt", null)))
            {
                Parameters.Add("replay", args[0]);
                return;
            }
            for (int i = 0; i < args.Length; i++)
            {
                // Each "/name" argument takes the following argument as its value, or null when it
                // comes last. The following argument is still examined on its own, so
                // {"/debug","/server","h"} gives debug="/server" and server="h". Arguments that
                // don't start with "/" are ignored, and a repeated switch makes Dictionary.Add
                // throw ArgumentException.
                if (args[i].StartsWith("/"))
                {
                    if (i + 1 < args.Length)
                    {
                        Parameters.Add(args[i].Substring(1), args[i + 1]);
                    }
                    else
                    {
                        Parameters.Add(args[i].Substring(1), null);
                    }
                }
            }
        }
    }
}
