/*
 * Keeps one shared lobby session for the game and drives it through a LobbyClient, optionally
 * together with a LobbyServer that this player runs. StartLobby opens firewall rules and UPnP
 * mappings for the ports in use, starts the server, registers command callbacks and then sends
 * Join. The "connected", "host", "connect", "error" and "bye" callbacks move this player into
 * hosting or joining a battle through GameInfo. EndLobby sends Bye and closes the server and ports
 * once "disconnected" arrives; if the join has not completed yet, it marks the session canceled so
 * that the "connected" callback ends it. Host, Cancel, AddPort and DeletePort all work on the
 * shared _infos port list, and firewall changes run through an elevated helper process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby
{
    public class LobbyCS
    {
        public delegate void ConnectLobbyCallback();
        /// <summary>
        /// Raised from the "connected" callback once the join is accepted and has not been
        /// canceled.
        /// </summary>
        public ConnectLobbyCallback OnConnectLobby;

        public delegate void DisconnectLobbyCallback();
        /// <summary>
        /// Raised whenever the session counts as ended: on a TCP error, a failed Join, an "error"
        /// command for a member not settled in the lobby, an EndLobby before the join completes,
        /// and the "disconnected" reply.
        /// </summary>
        public DisconnectLobbyCallback OnDisconnectLobby;

        public delegate void ErrorCallback(string message);
        /// <summary>
        /// Receives user-facing text: localized TCP error messages, the lobby's own error messages
        /// and the host-disconnect notice.
        /// </summary>
        public ErrorCallback OnError;

        public delegate Task InformationCallback(string message);
        /// <summary>
        /// Returns a Task because AddPort and DeletePort await it before they start the elevated
        /// helper, so the notice completes before elevation is requested.
        /// </summary>
        public InformationCallback OnInformation;

        /// <summary>
        /// Optional UPnP client; while it is null, entries marked for mapping are skipped.
        /// </summary>
        private UPnP _upnp = null;
        /// <summary>
        /// Set by EndLobby when it runs before the lobby connection completes. The "connected"
        /// callback then clears it and ends the lobby at once, and StartLobby clears it on the
        /// next attempt.
        /// </summary>
        private Boolean _canceled = false;

        /// <summary>
        /// The shared instance, set by Init or by the Instance setter, and null until one of them
        /// runs.
        /// </summary>
        private static LobbyCS _instance = null;

        /// <summary>
        /// Where the lobby's pages go back to; the game's MainPage.
        /// </summary>
        public static INavigator Navigator { get; set; }


        /// <summary>
        /// When set, this player runs the lobby server. StartLobby opens its port and starts it,
        /// and the "disconnected" callback added by EndLobby shuts it down.
        /// </summary>
        public LobbyServer ServerInstance { get; set; }
        /// <summary>
        /// Sends the lobby commands and hands each reply to the callback registered under that
        /// command's name.
        /// </summary>
        public LobbyClient ClientInstance { get; set; }

        /// <summary>
        /// PlayerName through PlayerInfo are passed to Join unchanged.
        /// </summary>
        public string PlayerName    { get; set; }
        public string PlayerPassword { get; set; }
        public Color PlayerColor    { get; set; }

        public string PlayerStatus    { get; set; }
        public string PlayerInfo    { get; set; }

        /// <summary>
        /// Set by the caller before StartLobby, because it selects the branch taken by the
        /// "connected" callback. The "host" command turns NoConnect into Direct, and Cancel turns
        /// Direct back into NoConnect.
        /// </summary>
        public ConnectionType Connection { get; set; }

        /// <summary>
        /// CreateApp, AppName and AppVersion go to Join; AppVersion is sent as its decimal string,
        /// so 3 is sent as "3".
        /// </summary>
        public bool CreateApp { get; set; }
        public string AppName { get; set; }
        public int AppVersion { get; set; }

        public HTTP HttpAccessor { get; set; }

        /// <summary>
        /// LobbyHost and LobbyPort are handed to ClientInstance.Init together with HttpAccessor.
        /// </summary>
        public string LobbyHost { get; set; }
        public int LobbyPort { get; set; }

        /// <summary>
        /// This player's address as sent to the lobby, which guests connect to; for a LAN host its
        /// machine name.
        /// </summary>
        public string LocalName { get; set; }
        public bool IsLan { get; set; }

        /// <summary>
        /// Compared case-insensitively with room names. A host with a non-null RoomName opens its
        /// room once connected, and a guest looks for the room with this name.
        /// </summary>
        public string RoomName { get; set; }
        public bool CreateUser { get; set; }
        public string PlayerLink { get; set; }
        public bool CanHost { get; set; }

        /// <summary>
        /// The ports this instance has opened. StartLobby and Host append entries, and the entries
        /// stay until Cancel clears the list.
        /// </summary>
        private List<PortInfo> _infos = new List<PortInfo>();

        public List<LobbyMember> Snapshot { get; set; }

        /// <summary>
        /// True from the accepted join until an error or disconnect. StartLobby does nothing while
        /// it is true, and EndLobby uses it to choose between sending Bye and marking the attempt
        /// canceled.
        /// </summary>
        public bool IsConnectLobby { get; set; }

        /// <summary>
        /// NoConnect: the lobby, where players host and join battles by hand; Host: this player
        /// opened the LAN or Internet lobby and hosts its battle; Guest: this player joined one
        /// and connects to its host; Direct: this player hosts a battle from the lobby (NoConnect
        /// again once it is cancelled).
        /// </summary>
        public enum ConnectionType
        {
            NoConnect,
            Host,
            Guest,
            Direct
        }


        /// <summary>
        /// Builds the shared instance and replaces any earlier one.
        /// </summary>
        public static void Init(LobbyServer server, LobbyClient client, UPnP upnp)
        {
            _instance = new LobbyCS(server, client,upnp);
        }

        /// <summary>
        /// Readable and writable, so callers can also install or clear the instance without Init.
        /// </summary>
        public static LobbyCS Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// One port to open and later close, with a firewall rule, a UPnP mapping or both.
        /// </summary>
        private class PortInfo
        {
            /// <summary>
            /// The rule name passed to the helper's /openport; UPnP mappings also use it as their
            /// description.
            /// </summary>
            public string fwname { get; set; }
            /// <summary>
            /// The executable's file name, combined with the entry assembly's directory when the
            /// firewall is checked.
            /// </summary>
            public string filename { get; set; }
            /// <summary>
            /// Stored as a string for the helper's arguments and parsed with int.Parse for UPnP, so
            /// a non-numeric value makes only that entry's mapping fail, and the failure is logged.
            /// </summary>
            public string port { get; set; }
            /// <summary>
            /// Asks AddPort for a firewall rule and DeletePort for its removal.
            /// </summary>
            public Boolean firewall { get; set; }
            /// <summary>
            /// Asks for a UPnP mapping on this port.
            /// </summary>
            public Boolean mapping { get; set; }
            /// <summary>
            /// A scratch flag that AddPort and DeletePort reset and then set on each pass, to mark
            /// the entries whose firewall rule must be changed.
            /// </summary>
            public Boolean needToProc { get; set; }

            public PortInfo()
            {
                
            }
        }
        /// <summary>
        /// Subscribes to the TCP errors of the server and client and then resets the player and
        /// lobby settings. Either argument may be null, and in that case nothing is subscribed for
        /// it.
        /// </summary>
        public LobbyCS(LobbyServer server, LobbyClient client,UPnP upnp)
        {
            _upnp = upnp;

            if (server != null)
            {
                // The error code's name, prefixed with "Tcp", forms the resource key, so a code
                // named X looks up "TcpX". Any TCP error ends the session as far as this class is
                // concerned.
                server.OnError += (TcpEndPoint.ErrorCode error) =>
                    {
                        if (OnError != null)
                        {
                            OnError(ResourceManager.Instance.GetString("Tcp" + error));
                        }
                        // Cleared before OnDisconnectLobby is raised, so its handlers already see
                        // the session as ended.
                        IsConnectLobby = false;
                        if (OnDisconnectLobby != null)
                        {
                            OnDisconnectLobby();
                        }
                                              
                    };
            }

            if (client != null)
            {
                // The client's TCP errors are handled the same way as the server's.
                client.OnError += (TcpEndPoint.ErrorCode error) =>
                {
                    if (OnError != null)
                    {
                        OnError(ResourceManager.Instance.GetString("Tcp" + error));
                    }
                    IsConnectLobby = false;
                    if (OnDisconnectLobby != null)
                    {
                        OnDisconnectLobby();
                    }
                };
            }
                // With a null client, StartLobby stops right after starting the server.
                ServerInstance = server;
                ClientInstance = client;
            // Every setting the caller must fill in before StartLobby starts out empty, and
            // Connection starts as NoConnect.
            PlayerName = null;
            PlayerPassword = null;
            PlayerColor = null;
            PlayerStatus = null;
            PlayerInfo = null;
            Connection = ConnectionType.NoConnect;
            AppName = null;
            AppVersion = 0;
            LobbyHost = null;
            LobbyPort  = 0;
            LocalName = null;
            RoomName = null;
        }


        /// <summary>
        /// Opens ports and starts the server if there is one, initializes the client, registers the
        /// command callbacks and sends Join. It returns once Join is sent; the outcome arrives
        /// later through "connected" or "error". A call made while connected returns at once.
        /// </summary>
        public async Task StartLobby()
        {
            if (IsConnectLobby)
            {
                return;
            }

            LogWriter.Instance.Out("LobbyApp:Connect start");

            // A new attempt must not be ended by a cancel left over from an earlier one.
            _canceled = false;

            // The lobby server's port needs only a firewall rule, named after the app plus a
            // localized postfix. The game's own port gets both a rule and a UPnP mapping.
            if (ServerInstance != null)
            {
                _infos.Add(new PortInfo()
                {
                    fwname = GameInfo.Instance.AppName + ResourceManager.Instance.GetString(null, "FirewallPostfix"),
                    filename = Path.GetFileName(Assembly.GetEntryAssembly().Location),
                    port = LobbyServer.LobbyPort.ToString(),
                    firewall = true,
                    mapping = false
                });

                _infos.Add(new PortInfo()
                {
                    fwname = GameInfo.Instance.AppName,
                    filename = GameInfo.Instance.FileName,
                    port = GameInfo.Instance.Port.ToString(),
                    firewall = true,
                    mapping = true
                });

                // Ports are opened before the server starts listening, and AddPort may wait for
                // the elevated helper to exit first.
                await AddPort(_infos);

                ServerInstance.Start();

                // An instance with a server but no client stops here and sends no Join.
                if (ClientInstance == null)
                {
                    return;
                }
            }

            await ClientInstance.Init(HttpAccessor, LobbyHost, LobbyPort);

            if (ClientInstance == null)
            {
                return;
            }

            // Runs once the lobby accepts the join. Each role first checks _canceled, because
            // EndLobby may have been called while the join was still in flight; the lobby is then
            // ended as a connected one, so its session, server and ports close. A host opens its
            // room if RoomName is set. A connecting player looks for exactly one room whose name
            // matches case-insensitively and exactly one host in it.
            ClientInstance.AddCallback("connected", new LobbyClient.CommandDelegate(command =>
                                                                                        {
                                                                                            if (Connection == ConnectionType.Host)
                                                                                            {
                                                                                                // _canceled is cleared before EndLobby runs because
                                                                                                // EndLobby returns at once while it is set. Setting
                                                                                                // IsConnectLobby sends EndLobby down the Bye path,
                                                                                                // so the server and ports are closed when
                                                                                                // "disconnected" arrives.
                                                                                                if (_canceled)
                                                                                                {
                                                                                                    _canceled = false;
                                                                                                    IsConnectLobby = true;
                                                                                                    EndLobby();
                                                                                                    return;
                                                                                                }

                                                                                                IsConnectLobby = true;
                                                                                                if (OnConnectLobby != null)
                                                                                                {
                                                                                                    OnConnectLobby();
                                                                                                }

                                                                                                if (RoomName != null)
                                                                                                {
                                                                                                    Host(false);
                                                                                                }
                                                                                            }
                                                                                            else if (Connection == ConnectionType.Guest)
                                                                                            {
                                                                                                if (_canceled)
                                                                                                {
                                                                                                    _canceled = false;
                                                                                                    IsConnectLobby = true;
                                                                                                    EndLobby();
                                                                                                    return;
                                                                                                }

                                                                                                IsConnectLobby = true;
                                                                                                if (OnConnectLobby != null)
                                                                                                {
                                                                                                    OnConnectLobby();
                                                                                                }

                                                                                                if (Connection == ConnectionType.Guest)
                                                                                                {
                                                                                                    // If the room already has its host, the guest
                                                                                                    // connects now.
                                                                                                    var rooms = ClientInstance.GetRooms()
                                                                                                                              .Where(x => x.Name.Equals(RoomName, StringComparison.OrdinalIgnoreCase));
                                                                                                    // When the name matches no room or several rooms,
                                                                                                    // the callback returns here, before the "host" and
                                                                                                    // "bye" callbacks below are added.
                                                                                                    if (rooms.Count() != 1)
                                                                                                    {
                                                                                                        return;
                                                                                                    }

                                                                                                    var members = rooms.First().Members
                                                                                                                       .Where(x => x.Host);
                                                                                                    if (members.Count() == 1)
                                                                                                    {
                                                                                                        // Goes through Connect, which looks up the room
                                                                                                        // again and checks the host by its exact name.
                                                                                                        Connect(members.First(), false);
                                                                                                    }
                                                                                                }

                                                                                                // Covers a host that starts after this guest has
                                                                                                // joined: each later "host" command repeats the room
                                                                                                // and host lookup and connects to the host by name,
                                                                                                // without gallery mode.
                                                                                                ClientInstance.AddCallback("host", new LobbyClient.CommandDelegate(command2 =>
                                                                                                    {
                                                                                                        var rooms = ClientInstance.GetRooms()
                                                                                                                              .Where(x => x.Name.Equals(RoomName, StringComparison.OrdinalIgnoreCase));
                                                                                                        if (rooms.Count() != 1)
                                                                                                        {
                                                                                                            return;
                                                                                                        }

                                                                                                        var members = rooms.First().Members
                                                                                                                           .Where(x => x.Host);
                                                                                                        if (members.Count() != 1)
                                                                                                        {
                                                                                                            return;
                                                                                                        }

                                                                                                        ClientInstance.Connect(members.First().Name, false);

                                                                                                        return;
                                                                                                    })
                                                                                                );

                                                                                                // Only a departure of the member this player is
                                                                                                // connected to counts, with names compared
                                                                                                // case-insensitively; the guest then drops its
                                                                                                // battle connection, shows the localized
                                                                                                // host-disconnect text and ends the lobby.
                                                                                                ClientInstance.AddCallback("bye", new LobbyClient.CommandDelegate(command2 =>
                                                                                                {
                                                                                                    LobbyCommandBye commandBye = command2 as LobbyCommandBye;
                                                                                                    if (ClientInstance != null && ClientInstance.LocalMember != null && ClientInstance.LocalMember.ConnectTo != null)
                                                                                                    {
                                                                                                        if (ClientInstance.LocalMember.ConnectTo.Name.Equals(commandBye.MemberName, StringComparison.OrdinalIgnoreCase))
                                                                                                        {
                                                                                                            GameInfo.Instance.Disconnect();
                                                                                                            OnError(ResourceManager.Instance.GetString(null, "Lobby_HostDisconnect"));
                                                                                                            EndLobby();
                                                                                                        }

                                                                                                    }
                                                                                                    return;
                                                                                                })

                                                                                                
                                                                                                );

                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // NoConnect and Direct players are only marked as
                                                                                                // connected here; they host or join later from the
                                                                                                // lobby.
                                                                                                if (_canceled)
                                                                                                {
                                                                                                    _canceled = false;
                                                                                                    IsConnectLobby = true;
                                                                                                    EndLobby();
                                                                                                    return;
                                                                                                }

                                                                                                IsConnectLobby = true;
                                                                                                if (OnConnectLobby != null)
                                                                                                {
                                                                                                    OnConnectLobby();
                                                                                                }
                                                                                            }

                                                                                            return;
                                                                                        }));

            // This command reaches every member. Only the member named in it starts the battle as
            // host, with its P2P server.
            ClientInstance.AddCallback("host", new LobbyClient.CommandDelegate(command =>
                                                                                    {
                                                                                        LobbyCommandHost commandHost = command as LobbyCommandHost;

                                                                                        // Member names are compared case-insensitively, so
                                                                                        // "Alice" matches "alice".
                                                                                        if (ClientInstance.LocalMember.Name.Equals(commandHost.MemberName, StringComparison.OrdinalIgnoreCase))
                                                                                        {
                                                                                            // A battle hosted in the lobby, which has no LAN or Internet lobby of its own.
                                                                                            if (Connection == ConnectionType.NoConnect)
                                                                                            {
                                                                                                Connection = ConnectionType.Direct;
                                                                                            }
                                                                                            GameInfo.Instance.Host(true, "localhost", commandHost.IsGallery);
                                                                                        }
                                                                                        return;
                                                                                    }));

            // Only the member that started the connection starts the battle. It passes AddressTo
            // as the host to reach, and the host member's ID as the P2P host.
            ClientInstance.AddCallback("connect", new LobbyClient.CommandDelegate(command =>
                                                                                      {
                                                                                          LobbyCommandConnect commandConnect = command as LobbyCommandConnect;

                                                                                          if (ClientInstance.LocalMember.Name.Equals(commandConnect.MemberFrom, StringComparison.OrdinalIgnoreCase))
                                                                                          {
                                                                                              LobbyMember hostMember = ClientInstance.GetMember(commandConnect.MemberTo);
                                                                                              // If GetMember returns null for MemberTo, the battle
                                                                                              // still starts, with a null host ID.
                                                                                              GameInfo.Instance.Connect(commandConnect.AddressTo, hostMember?.ID, commandConnect.IsGallery);
                                                                                          }
                                                                                          return;
                                                                                      }));

            ClientInstance.AddCallback("error", new LobbyClient.CommandDelegate(command =>
                                                                                    {
                                                                                        // A hard cast: any command delivered as "error" must
                                                                                        // be a LobbyCommandError, or the cast throws.
                                                                                        string message = ((LobbyCommandError)command).Message;

                                                                                        LogWriter.Instance.Out("LobbyApp: Connect: [" + message + "]", LogWriter.LogLevel.LOG_ERROR);
                                                                                        if (OnError != null)
                                                                                        {
                                                                                            OnError(message);
                                                                                        }

                                                                                        // A member that never connected, or one in the Host,
                                                                                        // Guest or Direct role, counts as disconnected. For
                                                                                        // example, with IsConnectLobby true, a NoConnect
                                                                                        // player keeps the session after an error, while a
                                                                                        // Guest loses it.
                                                                                        if (IsConnectLobby == false || Connection != ConnectionType.NoConnect)
                                                                                        {
                                                                                            IsConnectLobby = false;
                                                                                            if (OnDisconnectLobby != null)
                                                                                            {
                                                                                                OnDisconnectLobby();
                                                                                            }
                                                                                        }
                                                                                        return;
                                                                                    }));

            try
            {
                // Sent only after every callback above has been added, so the replies find their
                // handlers. The platform name, this player's address, whether it can host and the
                // game's player ID go with it.
                ClientInstance.Join(CreateApp, AppName, RoomName, AppVersion.ToString(), CreateUser, PlayerName, PlayerPassword, PlayerColor, PlayerStatus, PlayerInfo, DeviceHelper.PlatformName, LocalName, CanHost, GameInfo.Instance.PlayerID, "");
            }
            catch (Exception)
            {
                // A failed send counts as a disconnect, and the exception still reaches the
                // caller.
                IsConnectLobby = false;
                if (OnDisconnectLobby != null)
                {
                    OnDisconnectLobby();
                }
                throw;
            }

            LogWriter.Instance.Out("LobbyCS:Connect end");
        }

        /// <summary>
        /// Leaves the lobby. While connected, it adds a "disconnected" callback and sends Bye, so
        /// the server and ports are closed only after the lobby confirms. Before the join
        /// completes, it sets _canceled and reports the disconnect at once, and the "connected"
        /// callback finishes the job later. A call made while _canceled is still set does nothing.
        /// </summary>
        public void EndLobby()
        {
            LogWriter.Instance.Out("LobbyCS:DisconnectFromLobby start");

            if (_canceled)
            {
                return;
            }

            if (IsConnectLobby && ClientInstance != null) 
            {
                ClientInstance.AddCallback("disconnected", new LobbyClient.CommandDelegate(command =>
                                                                                           {
                                                                                               // Ports and the server are closed only when this
                                                                                               // instance runs the server; otherwise the entries
                                                                                               // stay in _infos for Cancel.
                                                                                               if (ServerInstance != null)
                                                                                               {
                                                                                                   DeletePort(_infos);
                                                                                                   ServerInstance.Shutdown();
                                                                                               }
                                                                                               IsConnectLobby = false;
                                                                                               if (OnDisconnectLobby != null)
                                                                                               {
                                                                                                   OnDisconnectLobby();
                                                                                               }

                                                                                               return;
                                                                                           })

                                                                    );

                ClientInstance.Bye();  //切断完了後に、ポートを閉じるコールバック要求
            }
            else
            {
                // Reported as disconnected at once, although the join may still be in flight.
                _canceled = true;
                IsConnectLobby = false;
                if (OnDisconnectLobby != null)
                {
                    OnDisconnectLobby();
                }
            }

            LogWriter.Instance.Out("LobbyCS:DisconnectFromLobby end");
        }

        /// <summary>
        /// Asks the lobby to let this player host a battle. Without a local server, StartLobby did
        /// not open the game port, so Host records and opens it first. If the request throws,
        /// Cancel closes the recorded ports and clears the list before the exception is rethrown.
        /// Callers cannot await this async void method.
        /// </summary>
        public async void Host(bool gallery)
        {
            if (ServerInstance == null)
            {
                _infos.Add(new PortInfo()
                {
                    fwname = GameInfo.Instance.AppName,
                    filename = GameInfo.Instance.FileName,
                    port = GameInfo.Instance.Port.ToString(),
                    firewall = true,
                    mapping = true
                });

                await AddPort(_infos);
            }

            try
            {
                ClientInstance.Host(gallery);
            }
            catch (Exception)
            {
                Cancel();
                throw;
            }
        }

        /// <summary>
        /// Asks the lobby to join member's battle, but only if RoomName matches exactly one room
        /// and that room has exactly one host with member's name. Room names are compared
        /// case-insensitively and the member name case-sensitively. Otherwise it returns without a
        /// message.
        /// </summary>
        public void Connect(LobbyMember member, bool gallery)
        {
            var rooms = ClientInstance.GetRooms()
                                      .Where(x => x.Name.Equals(RoomName, StringComparison.OrdinalIgnoreCase));
            if (rooms.Count() != 1)
            {
                return;
            }

            var members = rooms.First().Members.Where(x => x.Name.Equals(member.Name) && x.Host);
            if (members.Count() != 1)
            {
                return;
            }

            ClientInstance.Connect(member.Name, gallery);
        }

        /// <summary>
        /// Closes every recorded port and forgets it, so a later StartLobby or Host starts from an
        /// empty list. Also called by the game when its battle ends; a Direct host is back in the
        /// lobby.
        /// </summary>
        public void Cancel()
        {
            if (_infos.Count() > 0)
            {
                // DeletePort reads the list after an await, so it gets a copy of what is cleared here.
                DeletePort(_infos.ToList());
                _infos.Clear();
            }

            // A Direct battle was started from the lobby, so cancelling returns this player to
            // NoConnect; Host and Guest keep their role.
            if (Connection == ConnectionType.Direct)
            {
                Connection = ConnectionType.NoConnect;
            }
            // The client is cancelled even when no ports were recorded.
            if (ClientInstance != null)
            {
                ClientInstance.Cancel();
            }
        }

        /// <summary>
        /// Opens ports in two steps. First, one elevated helper run adds firewall rules for all
        /// entries that lack one; then each entry marked for mapping gets a UPnP mapping. Nothing
        /// happens when OpenPort is None.
        /// </summary>
        private async Task AddPort(List<PortInfo> infos)
        {
            if (LobbyConfig.Instance.OpenPort == LobbyConfig.OpenPortMode.None)
            {
                return;
            }

            // Both the helper and the checked executables are looked up next to the entry
            // assembly.
            string currentProcess = Assembly.GetEntryAssembly().Location;
            string currentDir = Path.GetDirectoryName(currentProcess);


            //ファイアウォールチェック
            bool flgNeedFw = false;
            foreach (PortInfo info in infos)
            {
                // Reset first, so that a flag left from an earlier pass over the same entry cannot
                // send that entry to the helper again.
                info.needToProc = false;
                // Firewall.IsOpen is null off Windows, where no rule is needed or can be made.
                if (info.firewall && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // A null result means that no rule exists for this file and port, so the entry
                    // is marked for the helper.
                    if (new Firewall().IsOpen(Path.Combine(currentDir, info.filename), info.port.ToString()) == null)
                    {
                        info.needToProc = true;
                        flgNeedFw = true;
                    }
                }            
            }

            // The helper runs only if some entry needs a rule; otherwise the user sees no notice
            // and no elevation request.
            if (flgNeedFw)
            {
                await OnInformation(ResourceManager.Instance.GetString(null, "Lobby_OpenPort"));

                string args = "";
                foreach (PortInfo info in infos)
                {
                    if (info.needToProc && info.firewall)
                    {
                        // Each marked entry adds four quoted values: rule name, file name, rule
                        // name again and port. Two entries, for example, give two /openport groups
                        // on one command line, so a single elevation covers both.
                        args += String.Format("/openport \"{0}\" \"{1}\" \"{2}\" \"{3}\" ", EscapeArgument(info.fwname), EscapeArgument(info.filename), EscapeArgument(info.fwname), EscapeArgument(info.port));
                    }
                }

                try
                {
                    // The helper's file name comes from a resource string, and the helper is
                    // expected beside the entry assembly.
                    string ProcessPath = Path.Combine(Path.GetDirectoryName(currentProcess), ResourceManager.Instance.GetString(null, "Lobby_AdminProcess"));
                    // The runas verb requests elevation, and a verb is only honored with
                    // UseShellExecute. WaitForExit blocks this thread until the helper ends.
                    Process.Start(new ProcessStartInfo()
                    {
                        UseShellExecute = true,
                        FileName = "\"" + ProcessPath + "\"",
                        Verb = "runas",
                        Arguments = args,
                        ErrorDialog = true,
                        ErrorDialogParentHandle = Process.GetCurrentProcess().MainWindowHandle
                    }
                        ).WaitForExit();
                }
                catch (Exception e)
                {
                    // Any failure, including a refused elevation, is only logged, and the UPnP
                    // step still runs.
                    LogWriter.Instance.Out("LobbyCS: Port open failed:" + e.Message, LogWriter.LogLevel.LOG_ERROR);
                }
            }

            // Each mapping is tried on its own, so a failure is logged and the remaining entries
            // are still mapped.
            foreach (PortInfo info in infos)
            {
                try
                {
                    if (info.mapping && _upnp != null)
                    {
                        _upnp.AddPortMapping(int.Parse(info.port), info.fwname);
                    }
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("LobbyCS: Port open failed:" + e.Message, LogWriter.LogLevel.LOG_ERROR);
                }
                
            }
        }

        /// <summary>
        /// Reverses AddPort: it removes UPnP mappings and then, unless OpenPort is Keep, removes
        /// the firewall rules that still exist through the elevated helper. Callers cannot await
        /// this async void method, and nothing happens when OpenPort is None.
        /// </summary>
        private async void DeletePort(List<PortInfo> infos)
        {
            if (LobbyConfig.Instance.OpenPort == LobbyConfig.OpenPortMode.None)
            {
                return;
            }

            string currentProcess = Assembly.GetEntryAssembly().Location;
            string currentDir = Path.GetDirectoryName(currentProcess);


            //ファイアウォールチェック
            bool flgNeedFw = false;
            foreach (PortInfo info in infos)
            {
                // Reset on every pass, as in AddPort.
                info.needToProc = false;
                if (info.firewall)
                {
                    // Here a non-null result, meaning a rule that exists, marks the entry for
                    // removal.
                    if (new Firewall().IsOpen(Path.Combine(currentDir, info.filename), info.port.ToString()) != null)
                    {
                        info.needToProc = true;
                        flgNeedFw = true;
                    }
                }
            }

            // Mappings are removed before the Keep check, so they are removed in Keep mode as
            // well.
            foreach (PortInfo info in infos)
            {
                try
                {
                    if (info.mapping && _upnp != null)
                    {
                        // Removing a mapping needs only the port number.
                        _upnp.DeletePortMapping(int.Parse(info.port));
                    }
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("LobbyCS: Port delete failed:" + e.Message, LogWriter.LogLevel.LOG_ERROR);
                }
            }

            // Keep mode stops here and leaves the firewall rules in place.
            if (LobbyConfig.Instance.OpenPort == LobbyConfig.OpenPortMode.Keep)
            {
                return;
            }


            if (flgNeedFw)
            {
                // The same resource text as for opening is shown before the helper starts.
                await OnInformation(ResourceManager.Instance.GetString(null, "Lobby_OpenPort"));

                string args = "";
                foreach (PortInfo info in infos)
                {
                    if (info.needToProc && info.firewall)
                    {
                        // Closing a rule needs only the file name and the port of each entry.
                        args += String.Format("/closeport \"{0}\" \"{1}\" ", EscapeArgument(info.filename), EscapeArgument(info.port));
                    }
                }

                try
                {
                    string ProcessPath = Path.Combine(Path.GetDirectoryName(currentProcess),
                                                      ResourceManager.Instance.GetString(null, "Lobby_AdminProcess"));
                    Process.Start(new ProcessStartInfo()
                    {
                        UseShellExecute = true,
                        FileName = "\"" + ProcessPath + "\"",
                        Verb = "runas",
                        Arguments = args,
                        ErrorDialog = true,
                        ErrorDialogParentHandle = Process.GetCurrentProcess().MainWindowHandle
                    }
                        ).WaitForExit();
                }
                catch (Exception e)
                {
                    // A failure is only logged, and the caller is not told.
                    LogWriter.Instance.Out("LobbyCS: port delete failed:" + e.Message, LogWriter.LogLevel.LOG_ERROR);
                }
            }
        }


        /// <summary>
        /// Plays alone from the lobby: the battle page of this game in single mode.
        /// </summary>
        public void Single()
        {
            GameInfo.Instance.Single();
        }

        /// <summary>
        /// Escapes a value for placement inside double quotes on a Windows command line.
        /// Backslashes are counted and written only once the next character is known: before a
        /// quote they are doubled, plus one more to escape the quote, and elsewhere they are kept
        /// as they are. At the end they are doubled so that they do not escape the closing quote.
        /// For example, a\"b becomes a\\\"b and C:\dir\ becomes C:\dir\\. Null gives an empty
        /// string.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (value == null)
            {
                return "";
            }

            StringBuilder builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (ch == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                backslashes = 0;
                builder.Append(ch);
            }
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }
    }

}
