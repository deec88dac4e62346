using System;
using System.IO;
using System.Linq;
using com.garvilin.Common;
using PathManager = com.garvilin.Common.IO.PathManager;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.view;
using Headless;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The player's jobs, each from the title page on what is typed and clicked there, through the
    /// game's headless start.
    /// </summary>
    public class JobTests
    {
        static JobTests()
        {
            TestSetup.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
        }

        /// <summary>
        /// Each job starts without a settings file, in English (the settings this process read
        /// before stay; the jobs choose what they use).
        /// </summary>
        public JobTests()
        {
            File.Delete(Write(ResourceManager.Instance.GetString("ConfigFileWT")));
            WeatherTypingConfig.Instance.Language = ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
        }

        private static string Write(string name) => Path.Combine(PathManager.GetWritePath(), name);

        /// <summary>
        /// Starts the game on the title page, runs the job, and ends the game as its window does.
        /// </summary>
        private static void Game(Action job, params string[] args)
        {
            LogWriter log = LogWriter.Instance;
            CommonNative native = CommonNative.Instance;
            GameHost.Start(args);
            try
            {
                Assert.True(GameHost.WaitFor(() => GameHost.CurrentPage is PageTitle || GameHost.CurrentPage is PageEditRule));
                Do(":wait 0");
                job();
            }
            finally
            {
                GameHost.Stop();
                LogWriter.Instance = log;
                CommonNative.Instance = native ?? CommonNative.Instance;
            }
        }

        private static void Do(params string[] lines)
        {
            // As the headless start does: the page settles after each line.
            foreach (string line in lines)
            {
                GameHost.Execute(line);
                Settle();
            }
        }

        /// <summary>
        /// Waits until what the page shows stops changing (3 s at most): navigation, lists and
        /// files are done on other threads after a click.
        /// </summary>
        private static void Settle()
        {
            string before = null;
            for (int i = 0; i < 20; i++)
            {
                System.Threading.Thread.Sleep(150);
                HeadlessForms.WaitIdle();
                string now = GameHost.Describe();
                if (now == before)
                {
                    return;
                }
                before = now;
            }
        }

        private static T On<T>(int milliseconds = 10000) where T : class
        {
            Assert.True(GameHost.WaitFor(() => GameHost.CurrentPage is T, milliseconds), typeof(T).Name + " not shown: " + GameHost.Describe());
            return GameHost.CurrentPage as T;
        }

        /// <summary>
        /// Plays one word of the English list, typing the word the page shows, to the result.
        /// </summary>
        private static PageResult PlayOne(int pause = 0)
        {
            DateTime start = DateTime.Now;
            Do(":click Single play", ":set 3 QWERTY", ":set 4 106 keyboard", ":set 7 Basic English words", ":set 5 1", ":click OK");
            TypeTheWord(pause);
            return Written(On<PageResult>(), start);
        }

        /// <summary>
        /// Waits for the game's replay and history to be written after the result shows.
        /// </summary>
        private static PageResult Written(PageResult result, DateTime start)
        {
            // The result page is one page for every game: it shows this game's once its date is.
            Assert.True(GameHost.WaitFor(() => result.Result.Replay != null && result.Result.Date >= start.AddSeconds(-1)));
            Do(":wait 200");
            return result;
        }

        private static void TypeTheWord(int pause = 0)
        {
            var game = com.garvilin.WeatherTyping.viewmodel.GameStateGame.Instance;
            On<PageGame>();
            Assert.True(GameHost.WaitFor(() => !game.IsWaiting && game.Kanji != ""));
            System.Threading.Thread.Sleep(pause);
            Do(game.Kanji);
        }

        [Fact]
        public void SinglePlayShowsTheResultAndWritesHistoryAndReplay()
        {
            Game(() =>
            {
                int before = WeatherTypingApplication.Instance.GetHistory().Results.Count;
                var result = PlayOne();
                var score = result.Scores.Single();
                Assert.Equal((1, 1, 100), (score.Rank, score.Complete, score.Accuracy));
                Assert.True(File.Exists(Write("replay/" + result.Result.Replay)));
                Assert.Equal(before + 1, WeatherTypingApplication.Instance.GetHistory().Results.Count);
            });
        }

        [Fact]
        public void PreferencesAreKeptAcrossARestart()
        {
            Game(() =>
            {
                Do(":click Preferences", ":set 1 6", ":set 9 off", ":click OK");
                On<PageTitle>();
            });
            Game(() =>
            {
                Do(":click Preferences");
                On<PagePreference>();
                string page = GameHost.Describe();
                Assert.Contains("#1 {6}", page);
                Assert.Contains("#9 (off)", page);
                Do(":set 2 Japanese", ":click OK");
                On<PageTitle>();
                Assert.Contains("[シングルプレイ]", GameHost.Describe());
            });
            // As a new process: English, and no input method loaded yet.
            WeatherTypingConfig.Instance.Language = ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
            InputMethodFactory.InputMethods.Clear();
            Game(() =>
            {
                // The NICOLA thumb shifts are named in the saved language.
                Do(":click シングルプレイ", ":set 3 NICOLA");
                Assert.Contains("左親指シフト", GameHost.Describe());
                Do(":click 戻る", ":click " + ResourceManager.Instance.GetString("TitlePreferenceName"), ":set 2 English", ":click OK");
            });
        }

        /// <summary>
        /// The CPU wins a word the player leaves untyped; the game is in the history at the next
        /// start.
        /// </summary>
        [Fact]
        public void TheCpuTypesTheWordItIsGiven()
        {
            string check = null;
            Game(() =>
            {
                var constant = com.garvilin.WeatherTyping.model.player.AutoPlayerFactory.AutoPlayers.OfType<com.garvilin.WeatherTyping.model.player.AutoPlayerConstant>().Single();
                DateTime start = DateTime.Now;
                Do(":click Play against the CPU", ":set 3 QWERTY", ":set 4 106 keyboard", ":set 7 Basic English words", ":set 5 1", ":set 12 " + constant.Name, ":set 13 1500 kpm", ":click OK");
                var result = Written(On<PageResult>(20000), start);
                var cpu = result.Scores.First();
                Assert.Equal(("CPU 1500 kpm", 1, 1), (cpu.Name, cpu.Rank, cpu.Complete));
                check = result.Result.Check;
            });
            Game(() => Assert.Contains(WeatherTypingApplication.Instance.GetHistory().Results, x => x.Check == check));
        }

        /// <summary>
        /// A game's replay, given to the program as its one argument, plays faster on PageUp and
        /// ends in the same score.
        /// </summary>
        [Fact]
        public void AReplayPlaysTheGameAgainFaster()
        {
            HistoryItem.PlayerScore played = null;
            string replay = null;
            Game(() =>
            {
                // A word typed after 3 s, so that the replay runs long enough to be sped up.
                var result = PlayOne(3000);
                (played, replay) = (result.Scores.Single(), result.Result.Replay);
            });
            Game(() =>
            {
                Do(":click OK");
                On<PageGame>();
                GameHost.Execute(":key pageup");
                Assert.True(GameHost.WaitFor(() => WeatherTypingApplication.Instance.FPSRate == 5, 3000));
                var score = On<PageResult>().Scores.Single();
                Assert.Equal((played.Name, played.Complete, played.TotalPoint), (score.Name, score.Complete, score.TotalPoint));
            }, Write("replay/" + replay));
        }

        /// <summary>
        /// From an empty history, a score played is listed at the next start; its comment is kept,
        /// and so is an undone edit of it, and keys act after an edit that changes nothing; its
        /// replay is exported; deleted, it comes back with an undo and with an import of the score
        /// file; imported again, nothing is added, and an undo takes nothing away; a replay that
        /// is gone is not exported.
        /// </summary>
        [Fact]
        public void TheLocalRankingListsEditsExportsAndImportsScores()
        {
            string saved = Path.Combine(Path.GetTempPath(), "jobtests");
            Directory.CreateDirectory(Path.Combine(saved, "replay"));
            File.Delete(Write("history.wt"));
            string replay = null;
            Game(() => replay = PlayOne().Result.Replay);
            Game(() =>
            {
                Do(":click Records", ":set 1 well typed", ":set 1 changed", ":key ctrl+225", ":set 1 well typed", ":key ctrl+225");
                Assert.Contains("#1 <>", GameHost.Describe());
                Do(":key ctrl+224", ":file " + saved + "/replay/" + replay, ":click Export replay");
                Assert.Contains("#1 <well typed>", GameHost.Describe());
                Assert.True(File.Exists(saved + "/replay/" + replay));
                File.Copy(Write("history.wt"), saved + "/history.wt", true);
                Do(":click Delete", ":ok");
                var results = WeatherTypingApplication.Instance.GetHistory().Results;
                Assert.True(GameHost.WaitFor(() => results.Count == 0));
                Do(":key ctrl+225");
                Assert.True(GameHost.WaitFor(() => results.Count == 1));
                Do(":click Delete", ":ok", ":file " + saved + "/history.wt", ":click Import");
                Assert.True(GameHost.WaitFor(() => results.Count == 1 && results.Single().Comment == "well typed"));
                Assert.Equal(("well typed", replay), (results.Single().Comment, results.Single().Replay));
                Assert.True(File.Exists(Write("replay/" + replay)));
                Do(":click Back", ":click Records", ":file " + saved + "/history.wt", ":click Import", ":key ctrl+225");
                Assert.True(results.Count == 1 && File.Exists(Write("replay/" + replay)));
                File.Delete(Write("replay/" + replay));
                Do(":file " + saved + "/gone.wr", ":click Export replay");
                Assert.NotNull(new FilePicker().PickFile(true, "", "", "", null, null, "").Result);
            });
        }

        /// <summary>
        /// A word list imported and chosen, another input method and a remapped key played, the
        /// text zoomed in the game, the list deleted.
        /// </summary>
        [Fact]
        public void WordListsInputMethodsKeysAndZoom()
        {
            string words = Path.Combine(Path.GetTempPath(), "onlyrain.txt");
            File.WriteAllText(words, "rain\nrain\n");
            Game(() =>
            {
                var config = WeatherTypingConfig.Instance;
                (double zoom, bool keys) = (config.Zoom, config.IsDisplayKeyArray);
                Do(":click Single play", ":file " + words, ":click +", ":set 3 QWERTY (English)", ":set 4 106 keyboard", ":click IMENONCONVERT", ":key space", ":set 5 1", ":click OK");
                On<PageGame>();
                Do(":key ctrl+505", ":click Key layout");
                TypeTheWord();
                Assert.Equal(("onlyrain", 1), (On<PageResult>().Result.WordName, On<PageResult>().Scores.Single().Complete));
                Assert.Equal((Math.Round(zoom + 0.1, 3), !keys), (Math.Round(config.Zoom, 3), config.IsDisplayKeyArray));
                var im = config.UserInputMethod;
                Assert.Equal("QWERTY (English)", im.Name);
                Assert.Equal(com.garvilin.WeatherTyping.plugin.input.WTKeyCode.SPACE, config.UserKeyCustom[im].GetMappedKey(im.KeyFilter.GetNames()[0]));
                Do(":click Back", ":click Single play", ":click -");
                Assert.False(File.Exists(Write("word/onlyrain.txt")));
            });
        }
    }
}
