/*
 * Drives the game without a visible window against a local web server on loopback, and checks
 * ranking upload and listing, achievement login, the lobby lookup, the server word list and upload
 * eligibility. The static constructor runs once per test class: it loads a word list into the
 * server, starts the server and creates the user alice with password pw through a PUT. Later tests
 * depend on that user. For each test a new instance starts the game with /server and waits for the
 * title page. Dispose stops the game and restores the log writer and native layer. Run sends
 * console commands one at a time and waits for the forms to go idle after each command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.ranking;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.view;
using Headless;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The game started with /server pointing at the web server stand-in, on loopback.
    /// </summary>
    public class WebTests : IDisposable
    {
        /// <summary>
        /// One fixed port is shared by the server and the /server argument that the constructor
        /// gives the game.
        /// </summary>
        const int Port = 18090;
        /// <summary>
        /// This field is static, so one server serves every test in the class. Words and
        /// LobbyLocation, once set by a test, keep their values for the tests that follow.
        /// </summary>
        static readonly WebServer.WebServer Server = new WebServer.WebServer(Port);

        /// <summary>
        /// This runs once before the first instance is created. A static constructor cannot await,
        /// so it blocks on .Result and .Wait instead.
        /// </summary>
        static WebTests()
        {
            TestSetup.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
            // The word list file is read from the test output folder. The server word list test
            // later casts Server.Words to WordSourceLocal.
            Server.Words = new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(Path.Combine(AppContext.BaseDirectory, "word1jp.xml")), false).Result;
            Server.Start();
            var http = new HTTP { ContentType = "application/xml", ReqData = "<user><name>alice</name><newPassword>pw</newPassword><newLink /><create>true</create></user>" };
            // The user created here, alice with password pw, is the account that the upload and
            // achievement tests log in with.
            http.Execute(Server.URL + "ranking/users", "PUT").Wait();
        }

        /// <summary>
        /// The log writer and native instance are captured when the instance is built, before the
        /// constructor starts the game, so Dispose can put them back.
        /// </summary>
        readonly com.garvilin.Common.Log.LogWriter _log = com.garvilin.Common.Log.LogWriter.Instance;
        readonly com.garvilin.Common.CommonNative _native = com.garvilin.Common.CommonNative.Instance;

        public WebTests()
        {
            // xUnit builds a new instance for each test, so each test begins from a freshly
            // started game on the title page.
            GameHost.Start(new[] { "/server", "localhost:" + Port });
            Assert.True(GameHost.WaitFor(() => GameHost.CurrentPage is PageTitle));
        }

        public void Dispose()
        {
            GameHost.Stop();
            // The game's end releases the log and native layer that later tests go on with.
            com.garvilin.Common.Log.LogWriter.Instance = _log;
            // If no native instance existed before the game started, a new one is created and
            // initialized rather than left null.
            if (_native == null)
            {
                com.garvilin.Common.CommonNative.Instance = new com.garvilin.Common.CommonNative();
                com.garvilin.Common.CommonNative.Instance.Initialize();
            }
            else
            {
                com.garvilin.Common.CommonNative.Instance = _native;
            }
        }

        static void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                GameHost.Execute(line);
                // Waiting after each command lets the next command act on the forms as that
                // command left them.
                HeadlessForms.WaitIdle();
            }
        }

        static void Records()
        {
            Run(":click " + ResourceManager.Instance.GetString("TitleRecordName"));
            // The page opens on the local records; a tab is chosen once they are shown.
            Assert.True(GameHost.WaitFor(() => GameHost.CurrentPage is PageRanking && GameHost.Describe().Contains("[" + ResourceManager.Instance.GetString("ButtonReplay") + "]")));
        }

        /// <summary>
        /// The wordAuthor argument is also used as the input method author. A TotalPoint of 4321 is
        /// the number the tests look for in the page text.
        /// </summary>
        static HistoryItem Score(string wordAuthor)
        {
            var item = new HistoryItem { Version = VersionWeatherTyping.CurrentVersion, WordAuthor = wordAuthor, WordName = "Basic English words", Words = 30, Date = new DateTime(2026, 1, 2, 3, 4, 5), Platform = "Windows", Comment = "" };
            item.PlayerScores.Add(new HistoryItem.PlayerScore { PlayerType = "Local Player", Name = "alice", Color = new Color(1, 2, 3), InputMethodAuthor = wordAuthor, InputMethodName = "QWERTY", TotalPoint = 4321 });
            return item;
        }

        [Fact]
        public async Task AnUploadByTheRankingCodeIsListedOnTheWebRankingPage()
        {
            // The score is uploaded directly through the ranking manager with alice's credentials,
            // and only the listing is checked through the UI.
            var ranking = new WTRankingManager();
            await ranking.Init();
            await ranking.RegisterRanking(Score("Tester"), "alice", "pw");

            Records();
            Run(":click " + ResourceManager.Instance.GetString("RankingMenuWeb"));
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains("4321")), GameHost.Describe());
            Assert.Contains("alice", GameHost.Describe());

            // The filter's search by the field "Name" finds the player's score.
            string filter = ResourceManager.Instance.GetString("ButtonFilter");
            // The first click opens the filter, field 1 picks the Name field, field 2 gives the
            // value, and the second click applies the filter.
            Run(":click " + filter, ":set 1 Name", ":set 2 alice", ":click " + filter);
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains("4321")), GameHost.Describe());
        }

        [Fact]
        public void TheAchievementPageLogsInReadsItsRankingsAndRefusesAWrongPassword()
        {
            Records();
            Run(":click " + ResourceManager.Instance.GetString("RankingMenuAchievement"));
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains("[Update]")));
            Run(":click Update");
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains(ResourceManager.Instance.GetString("Login"))));
            // A wrong password must surface as the user authentication error, shown with the "!! "
            // prefix in the description.
            Run(":set 1 alice", ":set 2 wrong", ":click " + ResourceManager.Instance.GetString("ButtonOK"));
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains("!! " + ResourceManager.Instance.GetString("ErrorUserAuth"))), GameHost.Describe());

            // ":ok" dismisses the error. Only field 2 is set again, so the name alice is kept from
            // the first try.
            Run(":ok", ":set 2 pw", ":click " + ResourceManager.Instance.GetString("ButtonOK"));
            Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains(ResourceManager.Instance.GetString("WordAll"))), GameHost.Describe());
        }

        [Fact]
        public void AnInternetHostReachesTheLobbyAtTheLocationTheServerGives()
        {
            var lobby = new LobbyServer(new List<LobbyApp> { new LobbyApp("WeatherTyping", true, "Weather Typing", new Dictionary<string, string>()) });
            lobby.Start();
            // The web server reports this address to the game as the lobby's location. Because
            // Server is static, the setting stays in place after this test.
            Server.LobbyLocation = "localhost:" + LobbyServer.LobbyPort;
            try
            {
                Run(":click " + ResourceManager.Instance.GetString("TitleLobbyName"));
                Assert.True(GameHost.WaitFor(() => GameHost.Describe().Contains("[" + ResourceManager.Instance.GetString("ConnectMethodInternet") + "]")));
                Run(":click " + ResourceManager.Instance.GetString("ConnectMethodInternet"), ":set 1 Alice", ":set 2 " + ResourceManager.Instance.GetString("ConnectServerClientNo"));
                Assert.True(GameHost.WaitFor(() => GameHost.CurrentPage is PageEditRule && GameHost.Describe().Contains(ResourceManager.Instance.GetString("BattleHelp2a"))), GameHost.Describe());
            }
            finally
            {
                // The lobby is shut down even when an assertion fails, so its port is free again
                // for later runs.
                lobby.Shutdown();
            }
        }

        [Fact]
        public async Task TheServerWordListPointedAtTheStandInGivesWordsOfItsList()
        {
            // A copy of the shipped list with its URL at the stand-in, as the README imports it.
            string path = Path.Combine(Path.GetTempPath(), "wordserver-test.xml");
            using (var reader = new StreamReader(typeof(com.garvilin.CommonWT.CommonWT).Assembly.GetManifestResourceStream("com.garvilin.CommonWT.resource.word.wordserverjp.xml")))
            {
                // The embedded list's base URL is replaced with Server.URL so its requests go to
                // the local server. The file is written as UTF-8 with a byte order mark.
                File.WriteAllText(path, reader.ReadToEnd().Replace("http://garvilin.example/", Server.URL), new UTF8Encoding(true));
            }
            WordSource source = await new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(path), false);
            // The expected words are the (Kanji, Hira) pairs of every group in the server's list,
            // flattened into one list.
            var words = ((WordSourceLocal)Server.Words).Words.SelectMany(x => x).Cast<Words.Word>().Select(x => (x.Kanji, x.Hira)).ToList();
            // Fifteen draws in a row must each come from the server's list.
            for (int i = 0; i < 15; i++)
            {
                Words.Word word = await source.NextWord();
                Assert.Contains((word.Kanji, word.Hira), words);
            }
            // Cleared, the source asks the server again.
            source.Clear();
            Words.Word again = await source.NextWord();
            Assert.Contains((again.Kanji, again.Hira), words);
        }

        [Fact]
        public async Task AScoreWhoseListIsNotByAKnownAuthorCannotBeUploaded()
        {
            History history = WeatherTypingApplication.Instance.GetHistory();
            HistoryItem item = Score("WeatherTyping Project");
            // The item is added through HeadlessForms.Invoke, and UpdateCache is then awaited, so
            // IsEnableUpload is computed with the new item in the history.
            HeadlessForms.Invoke(() => history.Results.Add(item));
            await history.UpdateCache();
            Assert.False(item.IsEnableUpload);
        }
    }
}
