using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.view;
using Xamarin.Forms;
using Xunit;

namespace Tests.Game
{
    public class GameStartTests
    {
        static GameStartTests()
        {
            TestSetup.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
        }

        /// <summary>
        /// The game's start as its host does it: from a write folder without a former start's data
        /// to the title page, and its settings written when it ends.
        /// </summary>
        [Fact]
        public void TheGameStartsOnTheTitlePageWithItsDataAndWritesItsSettingsOnExit()
        {
            string write = PathManager.GetWritePath();
            string[] folders = { "FolderWord", "FolderSound", "FolderImage" };
            foreach (string folder in folders.Select(x => Path.Combine(write, ResourceManager.Instance.GetString(x))).Where(Directory.Exists))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    System.IO.File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(folder, true);
            }
            string config = Path.Combine(write, ResourceManager.Instance.GetString("ConfigFileWT"));
            foreach (string file in new[] { "Version", config, Path.Combine(write, ResourceManager.Instance.GetString("ConfigFile")) })
            {
                System.IO.File.Delete(Path.Combine(write, file));
            }
            LogWriter log = LogWriter.Instance;
            CommonNative native = CommonNative.Instance;

            Headless.HeadlessForms.Init();
            DependencyService.Register<IPluginLoader, Headless.PluginLoader>();
            App app = Headless.HeadlessForms.Invoke(() => new App());
            Headless.HeadlessForms.LoadApplication(app);
            MainPage main = app.MainPage as MainPage;
            for (int i = 0; i < 200 && !(Headless.HeadlessForms.Invoke(() => main.CurrentPage) is PageTitle); i++)
            {
                Thread.Sleep(50);
            }

            try
            {
                Assert.IsType<PageTitle>(Headless.HeadlessForms.Invoke(() => main.CurrentPage));
                foreach (string file in new[] { "word/word1jp.xml", "word/word4jp.xml", "word/nn_wordnetjp.xml", "sound/click.wav", "sound/keyword.wav", "image/back.png", "inputmethod/qwerty_JP_v2.keymap", "inputmethod/WeatherTypingPlugin.dll", "Version" })
                {
                    Assert.True(System.IO.File.Exists(Path.Combine(write, file)), file);
                }
                Assert.False(System.IO.File.Exists(config));

                Headless.HeadlessForms.Invoke(() => main.Destroy()).Wait();
                Assert.Contains(com.garvilin.WeatherTyping.game.WeatherTypingConfig.Instance.PlayerID, System.IO.File.ReadAllText(config));
            }
            finally
            {
                // Later tests go on with the log and native layer they set up.
                LogWriter.Instance = log;
                CommonNative.Instance = native ?? CommonNative.Instance;
            }
        }
    }
}
