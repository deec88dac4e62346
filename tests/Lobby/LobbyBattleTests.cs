using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using Xunit;

namespace Tests.Lobby
{
    public class LobbyBattleTests
    {
        static LobbyBattleTests()
        {
            TestSetup.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
            Headless.HeadlessForms.Init();
        }

        private static string R(string key) => ResourceManager.Instance.GetString(key);

        /// <summary>
        /// One start of the game (the headless start the solution builds) in a folder of its own,
        /// driven over its standard input; what it prints is kept.
        /// </summary>
        private sealed class Start : IDisposable
        {
            private readonly string _folder;
            private readonly StringBuilder _out = new StringBuilder();
            private readonly Process _process;
            private int _mark;

            public Start(string name)
            {
                // No long digit runs in the path: the game's word list sorts by the numbers in it.
                _folder = Path.Combine(Path.GetTempPath(), "weathertyping-lan-" + name);
                if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
                string tests = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
                string bin = Path.Combine(tests, "..", "..", "..", "..", "stubs", "HeadlessStart", "bin", Path.GetFileName(Path.GetDirectoryName(tests)), Path.GetFileName(tests));
                Assert.True(File.Exists(Path.Combine(bin, "HeadlessStart.dll")), "build the solution first: " + bin);
                // The program only: a former start's data there (its settings hold the player's
                // ID) would give both starts one player.
                foreach (string file in Directory.GetFiles(bin).Where(x => !Regex.IsMatch(Path.GetFileName(x), @"\.(config|xml|log|wt)$|^Version$")))
                {
                    string to = Path.Combine(_folder, Path.GetRelativePath(bin, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to);
                }
                _process = Process.Start(new ProcessStartInfo("dotnet", "HeadlessStart.dll") { WorkingDirectory = _folder, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false });
                _process.OutputDataReceived += (s, e) => { lock (_out) _out.Append(e.Data).Append('\n'); };
                _process.BeginOutputReadLine();
            }

            public void Send(params string[] lines)
            {
                foreach (string line in lines)
                {
                    _process.StandardInput.WriteLine(line);
                }
                _process.StandardInput.Flush();
            }

            /// <summary>
            /// Waits (asking for the page again) until what was printed since the last match
            /// matches; the match.
            /// </summary>
            public Match Expect(string pattern, int seconds = 30)
            {
                for (var watch = Stopwatch.StartNew(); ; Send(":wait 100"), Thread.Sleep(500))
                {
                    string text;
                    lock (_out) text = _out.ToString();
                    Match match = new Regex(pattern, RegexOptions.Singleline).Match(text, _mark);
                    if (match.Success)
                    {
                        _mark = match.Index + match.Length;
                        return match;
                    }
                    Assert.True(watch.Elapsed.TotalSeconds < seconds, "no " + pattern + " in\n" + text.Substring(Math.Max(0, text.Length - 3000)));
                }
            }

            /// <summary>
            /// Opens the page's chat and says the line.
            /// </summary>
            public void Say(string line)
            {
                Send(":click " + R("ButtonChat"));
                string input = Expect(@"#(\d+) <>\n$").Groups[1].Value;
                Send(":set " + input + " " + line, ":key enter");
            }

            public void Dispose()
            {
                try
                {
                    Send(":quit");
                    _process.WaitForExit(10000);
                }
                finally
                {
                    if (!_process.HasExited) _process.Kill(true);
                    Directory.Delete(_folder, true);
                }
            }
        }

        /// <summary>
        /// A LAN battle between two starts: one hosts from the title page, the other joins it at
        /// the address the host shows, they chat, the host closes the entries and starts, both
        /// get the same word, and both show the same result.
        /// </summary>
        [Fact]
        public void TwoStartsPlayALanBattleFromTheTitlePage()
        {
            using (var host = new Start("host"))
            using (var guest = new Start("guest"))
            {
                host.Expect("== PageTitle");
                guest.Expect("== PageTitle");
                host.Send(":click " + R("TitleLobbyName"), ":click " + R("ConnectMethodLan"), ":set 1 Alice", ":set 2 " + R("ConnectServerClientNo"));
                string address = host.Expect("== PageEditRule.*?" + Regex.Escape(R("BattleHelp1a")) + "(.+?)" + Regex.Escape(R("BattleHelp1b"))).Groups[1].Value;

                guest.Send(":click " + R("TitleLobbyName"), ":click " + R("ConnectMethodLan"), ":set 1 Bob", ":set 2 " + R("ConnectServerClientYes"), ":set 3 " + address, ":click " + R("ConnectJoin"));
                guest.Expect("== PageEditRule.*?\nAlice\n");
                host.Expect("\nBob\n");

                guest.Say("Hello Alice");
                host.Say("Hi Bob");
                host.Expect(@"\[Bob\] Hello Alice");
                host.Expect(@"\[Alice\] Hi Bob");
                guest.Expect(@"\[Alice\] Hi Bob");

                host.Send(":set " + host.Expect(@"#(\d+) \{30\} of 1, ").Groups[1].Value + " 1", ":click " + R("ButtonShutUp"));
                host.Expect(Regex.Escape(R("BattleHelp4")));
                host.Send(":click " + R("ButtonOK"));
                guest.Expect(Regex.Escape(R("BattleHelp4")));
                guest.Send(":click " + R("ButtonOK"));

                string word = host.Expect(@"== PageGame\n(\w+)\n").Groups[1].Value;
                Assert.Equal(word, guest.Expect(@"== PageGame\n(\w+)\n").Groups[1].Value);
                host.Send(word);

                string result = host.Expect(@"== PageResult\n.*?\[Back\]").Value;
                Assert.Equal(result, guest.Expect(@"== PageResult\n.*?\[Back\]").Value);
                Assert.Contains("\nAlice\n", result);
                Assert.Contains("\nBob\n", result);
                Assert.Contains("100%", result);
            }
        }

        private static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++) await Task.Delay(20);
        }

        /// <summary>
        /// An Internet host sends no address of its own (a LAN host sends its machine name); the
        /// lobby gives the guest that connects the address the host joined from.
        /// </summary>
        [Fact]
        public async Task AGuestConnectsToTheAddressAnInternetHostJoinedFrom()
        {
            var server = new LobbyServer(new List<LobbyApp> { new LobbyApp("WeatherTyping", true, "Weather Typing", new Dictionary<string, string>()) });
            server.Start();
            try
            {
                var host = new LobbyClientProxy();
                var guest = new LobbyClientProxy();
                var connects = new List<LobbyCommandConnect>();
                guest.AddCallback("connect", c => connects.Add((LobbyCommandConnect)c));
                foreach (var (client, name) in new[] { (host, "Alice"), (guest, "Bob") })
                {
                    await client.Init(new HTTP(), "127.0.0.1", LobbyServer.LobbyPort);
                    client.Join(false, "WeatherTyping", "Weather Typing", "410", false, name, "", new Color(1, 2, 3), "", "", "Windows", "", true, name + "-id", "");
                    await Until(() => client.IsLogin());
                }
                host.Host(false);
                await Until(() => guest.GetMember("Alice")?.Host == true);
                guest.Connect("Alice", false);
                await Until(() => connects.Count > 0);
                Assert.True(IPAddress.IsLoopback(IPAddress.Parse(Assert.Single(connects).AddressTo)));
                host.Bye();
                guest.Bye();
            }
            finally
            {
                server.Shutdown();
            }
        }
    }
}
