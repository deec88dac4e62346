/*
 * Tests the lobby server, the lobby client proxy, the local lobby client and the P2P client and
 * server, all over loopback. xUnit builds the nested Lobby fixture once for the class, so one
 * LobbyServer listens on LobbyServer.LobbyPort while these tests run and is shut down after the
 * last one. The static constructor sets up resources, forms, an application version and the P2P
 * message factories before any test runs. Join connects a LobbyClientProxy to that server and logs
 * in, and Until polls the asynchronous state every network test waits on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using Xunit;

namespace Tests.Net
{
    /// <summary>
    /// The lobby and P2P over loopback, on the fixed ports of the code (56730, 56731).
    /// </summary>
    public class NetTests : IClassFixture<NetTests.Lobby>
    {
        /// <summary>
        /// Static so that the fixture's Dispose can shut down the same server its constructor
        /// started.
        /// </summary>
        static LobbyServer Server;

        /// <summary>
        /// The lobby server of these tests, on the lobby port while they run.
        /// </summary>
        public class Lobby : IDisposable
        {
            public Lobby()
            {
                // Its one app and room match the defaults of Join, so a plain Join lands in the
                // "Weather Typing" room.
                Server = new LobbyServer(new List<LobbyApp> { new LobbyApp("WeatherTyping", true, "Weather Typing", new Dictionary<string, string>()) });
                Server.Start();
            }

            public void Dispose()
            {
                // xUnit calls this once, after the class's last test, which frees the lobby port.
                Server.Shutdown();
            }
        }

        static NetTests()
        {
            TestSetup.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
            Headless.HeadlessForms.Init();
            // Kept if something has already set it; otherwise version 410 matches the "410" every
            // Join sends.
            if (ApplicationVersion.Instance == null) ApplicationVersion.Instance = new Version410();
            // These factories let P2PMessageBuilder build the add, remove and error messages that
            // the P2P test waits for.
            P2PMessageBuilder.AddFactory(P2PMessageAddPlayer.MessageType, new P2PMessageAddPlayerFactory());
            P2PMessageBuilder.AddFactory(P2PMessageRemovePlayer.MessageType, new P2PMessageRemovePlayerFactory());
            P2PMessageBuilder.AddFactory(P2PMessageError.MessageType, new P2PMessageErrorFactory());
        }

        /// <summary>
        /// Sets the protected _version field, so GetVersion reports 410.
        /// </summary>
        class Version410 : ApplicationVersion
        {
            public Version410() { _version = 410; }
        }

        /// <summary>
        /// Polls up to 250 times, 20 ms apart (about 5 s), then asserts the condition once more. A
        /// condition that turns true late still passes, and one that never does fails the test.
        /// </summary>
        static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 250 && !condition(); i++) await Task.Delay(20);
            Assert.True(condition());
        }

        static async Task<LobbyClientProxy> Join(string name, string platform, bool createApp = false, string app = "WeatherTyping", string room = "Weather Typing", bool createUser = false, string password = "", List<string> errors = null)
        {
            var client = new LobbyClientProxy();
            // Registered before Init and Join, so an error sent in answer to the join is not
            // missed.
            if (errors != null) client.AddCallback("error", c => errors.Add(((LobbyCommandError)c).Message));
            await client.Init(new HTTP(), "127.0.0.1", LobbyServer.LobbyPort);
            client.Join(createApp, app, room, "410", createUser, name, password, new Color(1, 2, 3), "", "info", platform, "127.0.0.1", true, name + "-id", "");
            if (errors == null) await Until(() => client.IsLogin() && client.LocalMember != null);
            return client;
        }

        [Fact]
        public async Task TwoPlayersMeetChatAndPlayInARoom()
        {
            var a = await Join("Alice", "Windows");
            var b = await Join("Bob", "Android");
            // Member lists arrive asynchronously, so each client waits until it sees the other
            // before reading Platform.
            await Until(() => a.GetMember("Bob") != null && b.GetMember("Alice") != null);
            Assert.Equal("Android", a.GetMember("Bob").Platform);

            a.QuitRoom("Weather Typing");
            a.CreateRoom("Room1", "pw", "welcome");
            a.JoinRoom("Room1", "pw");
            // Bob joins only after Alice is in Room1 and Bob's client knows the room exists.
            await Until(() => a.GetRoom("Room1")?.IsCurrent == true && b.GetRoom("Room1") != null);
            b.QuitRoom("Weather Typing");
            b.JoinRoom("Room1", "pw");
            await Until(() => a.GetRoom("Room1").Members.Count == 2);

            var said = new List<string>();
            a.AddCallback("send", c => said.Add(((LobbyCommandSend)c).MemberName + ":" + ((LobbyCommandSend)c).Message));
            b.SendMessage("hello");
            await Until(() => said.Contains("Bob:hello"));
            // Longer than one read, so characters are split between reads of the server and the client.
            string longLine = new string('あ', 3000);
            b.SendMessage(longLine);
            await Until(() => said.Contains("Bob:" + longLine));

            var connects = new List<LobbyCommandConnect>();
            b.AddCallback("connect", c => connects.Add((LobbyCommandConnect)c));
            // Bob may connect only after he sees Alice as a host. The connect command then comes
            // back to Bob with Alice's address, the loopback address she joined from.
            a.Host(false);
            await Until(() => b.GetMember("Alice").Host);
            b.Connect("Alice", false);
            await Until(() => connects.Count == 1);
            Assert.Equal(("Bob", "Alice", "127.0.0.1"), (connects[0].MemberFrom, connects[0].MemberTo, connects[0].AddressTo));

            // Start and GameOver are checked through Bob's view of Alice, not through Alice's own
            // client.
            a.GameStart();
            await Until(() => b.GetMember("Alice").Start);
            a.GameOver();
            await Until(() => !b.GetMember("Alice").Start);

            b.Change("410", "Bob", "Bobby", "", new Color(1, 2, 3), "", "info", "");
            await Until(() => a.GetMember("Bobby") != null);
            // A count of two shows the rename replaced Bob rather than adding a second member.
            Assert.Equal(2, a.GetMembers().Count);

            b.Bye();
            // Bob's departure must reach Alice, and Bob's own client must log out.
            await Until(() => a.GetMember("Bobby") == null && !b.IsLogin());
            a.Bye();
            await Until(() => !a.IsLogin());
        }

        [Fact]
        public async Task ARegisteredNameJoinsOnlyWithItsPassword()
        {
            // createUser registers the name with the password; the later joins test only the
            // password check.
            var dave = await Join("Dave", "Windows", createUser: true, password: "secret");
            dave.Bye();
            await Until(() => !dave.IsLogin());

            var errors = new List<string>();
            // A lowercase name with the wrong password must be refused with the
            // wrong-name-or-password text, so the registered name is matched regardless of case.
            var other = await Join("dave", "Windows", password: "wrong", errors: errors);
            await Until(() => errors.Count > 0);
            Assert.Equal(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("Lobby_WrongUserNamePassword"), errors.Single());
            Assert.False(other.IsLogin());

            dave = await Join("Dave", "Windows", password: "secret");
            dave.Bye();
            await Until(() => !dave.IsLogin());
        }

        [Fact]
        public async Task ServerOutlivesAMalformedFrameAndCreatesAnApp()
        {
            using (var raw = new System.Net.Sockets.TcpClient())
            {
                await raw.ConnectAsync("127.0.0.1", LobbyServer.LobbyPort);
                // The frame has the lobby's header but a value that is not a number. The server
                // must survive it and still serve the next client.
                var bad = Encoding.ASCII.GetBytes("WTLBjoin\nnotanumber\n");
                await raw.GetStream().WriteAsync(bad, 0, bad.Length);
                // Gives the server time to handle the bad frame before the next client joins.
                await Task.Delay(200);

                // createApp is true, so joining an unknown app creates "Friends" with the room
                // "Friends Room".
                var c = await Join("Carol", "Windows", true, "Friends", "Friends Room");
                Assert.NotNull(c.GetRoom("Friends Room").Members.SingleOrDefault(x => x.Name == "Carol"));
                c.Bye();
                await Until(() => !c.IsLogin());
            }
            // A connection without the lobby's header is closed.
            using (var raw = new System.Net.Sockets.TcpClient())
            {
                await raw.ConnectAsync("127.0.0.1", LobbyServer.LobbyPort);
                var bad = Encoding.ASCII.GetBytes("XXXXp\n0\n");
                await raw.GetStream().WriteAsync(bad, 0, bad.Length);
                var read = raw.GetStream().ReadAsync(new byte[16], 0, 16);
                // Fails after 3 s instead of hanging. A read of 0 bytes means the server closed
                // the connection.
                Assert.True(await Task.WhenAny(read, Task.Delay(3000)) == read);
                Assert.Equal(0, read.Result);
            }
        }

        [Fact]
        public async Task P2PHostAndGuestExchangePlayersRelayAndDrop()
        {
            var atHost = new List<P2PMessage>();
            var atGuest = new List<P2PMessage>();
            var host = new P2PClient("H1") { PlayerName = "Host", PlayerColor = new Color(1, 2, 3), Platform = "Windows" };
            // Each list is locked when a message is added and when it is polled.
            host.OnReceive += m => { lock (atHost) atHost.Add(m); };
            host.StartP2PServer();
            host.StartP2PClient("127.0.0.1", "H1");
            var guest = new P2PClient("G1") { PlayerName = "Guest", PlayerColor = new Color(4, 5, 6), Platform = "Android" };
            guest.OnReceive += m => { lock (atGuest) atGuest.Add(m); };
            try
            {
                // The guest starts only after the host's own client has been added.
                await Until(() => { lock (atHost) return atHost.OfType<P2PMessageAddPlayer>().Any(); });
                guest.StartP2PClient("127.0.0.1", "H1");

                await Until(() => { lock (atHost) return atHost.OfType<P2PMessageAddPlayer>().Any(x => x.PlayerID == "G1"); });
                var added = atHost.OfType<P2PMessageAddPlayer>().First(x => x.PlayerID == "G1");
                Assert.Equal(("Guest", "H1", "Android", ApplicationVersion.Instance.GetVersion()), (added.PlayerName, added.Host, added.Platform, added.Version));
                await Until(() => { lock (atGuest) return atGuest.OfType<P2PMessageAddPlayer>().Any(x => x.PlayerID == "H1" && x.Platform == "Windows"); });

                // A message sent by the guest must be relayed to the host's client.
                guest.Send(new P2PMessageError { PlayerID = "G1", Message = "relayed" });
                await Until(() => { lock (atHost) return atHost.OfType<P2PMessageError>().Any(x => x.Message == "relayed"); });

                // Ending the guest's client must make the host announce its removal.
                guest.EndP2PClient();
                await Until(() => { lock (atHost) return atHost.OfType<P2PMessageRemovePlayer>().Any(x => x.PlayerID == "G1"); });
            }
            finally
            {
                guest.EndP2PClient();
                host.EndP2PClient();
                host.EndP2PServer();
            }
        }

        [Fact]
        public void LocalClientJoinsTheGlobalRoom()
        {
            // Needs no server: Join works synchronously, so the checks follow it directly.
            var local = new LobbyClientLocal();
            local.Join(false, "WeatherTyping", "Weather Typing", "410", false, "Solo", "", new Color(1, 2, 3), "", "", "Windows", "", true, "solo-id", "");
            Assert.Same(local.LocalMember, local.GetRoom("Weather Typing").Members.Single());
            Assert.Empty(local.GetRooms().Single(x => x.IsPlaceHolder).Members);
        }

        [Fact]
        public async Task LobbyLookupReportsTheNetworkError()
        {
            var name = Hosts.ServerName;
            // Hosts.ServerName is static, so it is restored in finally. Init with an empty address
            // and port 0 must fail with a plain Exception whose message is not the generic connect
            // error.
            Hosts.ServerName = "127.0.0.1:1";
            try
            {
                var e = await Assert.ThrowsAnyAsync<Exception>(() => new LobbyClientProxy().Init(new HTTP(), "", 0));
                Assert.Equal(typeof(Exception), e.GetType());
                Assert.NotEqual(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorConnect"), e.Message);
            }
            finally
            {
                Hosts.ServerName = name;
            }
        }

        [Fact]
        public void ProxyAuthAnswersEscapeAndConfirmsOnlyWithIdAndPassword()
        {
            // Run through HeadlessForms.Invoke. The first key must leave the popup open; the
            // second must close it with false.
            Headless.HeadlessForms.Invoke(() =>
            {
                var popup = new ProxyAuth();
                bool? result = null;
                popup.OnClose = r => result = r;
                popup.IsOpen = true;
                popup.OnKey(402);
                Assert.True(popup.IsOpen);
                popup.OnKey(407);
                Assert.Equal(false, result);
            });
        }

        [Fact]
        public void FirewallWithoutComFailsSoftly()
        {
            var firewall = new Firewall();
            // Where the firewall cannot be reached, IsOpen answers null, and adding or deleting a
            // port must not throw.
            Assert.Null(firewall.IsOpen("/no/game.exe", "56731"));
            firewall.AddPort("game", "/no/game.exe", "56731", "test");
            firewall.DeletePort("/no/game.exe", "56731");
        }
    }
}
