/*
 * Runs the game's start through Headless.GameHost from a write folder with no data from a former
 * start. It waits for the title page, then checks the files the start laid down. It also checks
 * that the settings file appears only once Stop has run. The log writer and the native layer are
 * saved before the start and put back in finally, so later tests keep the ones they set up.
 */
using System;
using System.IO;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.view;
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
                    // Recursive Directory.Delete fails on read-only files, so their attributes are
                    // reset first.
                    System.IO.File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(folder, true);
            }
            string config = Path.Combine(write, ResourceManager.Instance.GetString("ConfigFileWT"));
            // Path.Combine returns the second path when that path is rooted, so the full paths
            // pass through unchanged and only "Version" is joined to the write folder.
            foreach (string file in new[] { "Version", config, Path.Combine(write, ResourceManager.Instance.GetString("ConfigFile")) })
            {
                System.IO.File.Delete(Path.Combine(write, file));
            }
            LogWriter log = LogWriter.Instance;
            CommonNative native = CommonNative.Instance;

            Headless.GameHost.Start(new string[0]);
            Headless.GameHost.WaitFor(() => Headless.GameHost.CurrentPage is PageTitle);

            try
            {
                Assert.IsType<PageTitle>(Headless.GameHost.CurrentPage);
                foreach (string file in new[] { "word/word1jp.xml", "word/word4jp.xml", "word/nn_wordnetjp.xml", "sound/click.wav", "sound/keyword.wav", "image/back.png", "inputmethod/qwerty_JP_v2.keymap", "inputmethod/WeatherTypingPlugin.dll", "Version" })
                {
                    Assert.True(System.IO.File.Exists(Path.Combine(write, file)), file);
                }
                // While the game runs, no settings file has been written yet.
                Assert.False(System.IO.File.Exists(config));

                Headless.GameHost.Stop();
                // The player ID in the file shows that Stop wrote the settings.
                Assert.Contains(com.garvilin.WeatherTyping.game.WeatherTypingConfig.Instance.PlayerID, System.IO.File.ReadAllText(config));
            }
            finally
            {
                // Later tests go on with the log and native layer they set up.
                LogWriter.Instance = log;
                // If there was no native layer before the start, the one the start set up is kept.
                CommonNative.Instance = native ?? CommonNative.Instance;
            }
        }
    }
}
