/*
 * Runs a TCP lobby where each connection must open with a four-byte signature and then sends text
 * commands that are dispatched by message type to handler methods. On each accepted client a
 * LobbyMember is registered in Members; received bytes are decoded as UTF-8, split into
 * LobbyCommand objects by a per-connection LobbyCommandBuilder, and routed through _receiveTable.
 * Handlers update member, app and room state, mostly under lock(this), and then reply through
 * SendToMember, SendToApp (every member of the sender's app) or SendToRoom (members of the
 * sender's app and room). Members and the _apps list are the shared state. Start must run before
 * any traffic, and Shutdown clears _server, which stops dispatch of further commands.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// One instance owns the connection table and works on the app list handed to its constructor.
    /// </summary>
    public class LobbyServer
    {
        /// <summary>
        /// Written into every join announcement sent to app members; the version check in OnJoin
        /// compares against the literal 300, not this field.
        /// </summary>
        public static int LobbyVersion = 300;
        public static int LobbyPort = 56730;
        /// <summary>
        /// Caps a hosted session at MaxPlayer seats: with 8, OnConnect admits at most 7 non-gallery
        /// guests per host, and GetOrder hands out orders 2 through 8.
        /// </summary>
        public static int MaxPlayer = 8;

        public delegate void ErrorCallback(TcpEndPoint.ErrorCode error);

        private TcpServer _server;

        /// <summary>
        /// Message type to handler; a command whose type has no entry here is dropped without
        /// reply.
        /// </summary>
        private Dictionary<string, OnReceive> _receiveTable;
        /// <summary>
        /// Keyed by connection; an entry is added as soon as a client is accepted, before its
        /// signature is checked, and removed on signature rejection or disconnect.
        /// </summary>
        private Dictionary<TcpEndPoint, LobbyMember> Members { get; set; }
        /// <summary>
        /// Holds the caller's list itself, so apps added or removed by createapp, destroyapp and
        /// RemoveEmptyApps change the list the caller passed in.
        /// </summary>
        private List<LobbyApp> _apps;

        /// <summary>
        /// Receives each error reported by the underlying TcpServer; when unset, errors are
        /// ignored.
        /// </summary>
        public ErrorCallback OnError;

        public LobbyServer(List<LobbyApp> apps)
        {
            Members = new Dictionary<TcpEndPoint, LobbyMember>();
            _apps = apps;
            // Every app gets its back-reference to this server before any client can connect.
            foreach(LobbyApp app in _apps)
            {
                app.Lobby = this;
            }

            _receiveTable = new Dictionary<string, OnReceive>()
            {
                { "join", OnJoin },
                { "change", OnChange },
                { "bye", OnBye },
                { "send", OnSend },
                { "host", OnHost },
                { "connect", OnConnect },
                { "cancel", OnCancel },
                { "createuser", OnCreateUser },
                { "deleteuser", OnDeleteUser },
                { "gamestart", OnGameStart },
                { "gameover", OnGameOver },
                { "createroom", OnCreateRoom },
                { "destroyroom", OnDestroyRoom },
                { "joinroom", OnJoinRoom },
                { "quitroom", OnQuitRoom },
                { "createapp", OnCreateApp },
                { "destroyapp", OnDestroyApp },
                { "p", OnPing }
            };
        }

        /// <summary>
        /// Each handler receives the base command and casts it with as to the subclass for its
        /// message type.
        /// </summary>
        private delegate void OnReceive(TcpEndPoint client, LobbyCommand commands);

        /// <summary>
        /// The signature and all localized replies are matched against the Lobby_Meta resource in
        /// these two cultures, which decides a connection's language.
        /// </summary>
        private readonly System.Globalization.CultureInfo _en = new System.Globalization.CultureInfo("en-US");
        private readonly System.Globalization.CultureInfo _jp = new System.Globalization.CultureInfo("ja-JP");

        /// <summary>
        /// A second call while a server is running does nothing; every handler is attached before
        /// _server.Start so no client is accepted without them.
        /// </summary>
        public void Start()
        {
            if (_server != null)
            {
                return;
            }

            _server = new TcpServer("LobbyServer");
            // The member, builder, decoder and rejected flag are captured per connection, so they
            // persist across that client's receive calls and never mix with another client's.
            _server.OnAddClient += delegate (TcpEndPoint client)
            {
                LobbyMember member = new LobbyMember();

                lock(this)
                {
                    Members.Add(client, member);
                }

                LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
                // A stateful Decoder keeps the bytes of a multi-byte character cut off at the end
                // of one chunk and completes it with the next chunk.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                // Once set, every later chunk from this connection is ignored.
                bool rejected = false;

                client.OnReceive += delegate (TcpEndPoint endpoint, byte[] buffer, int len)
                {
                    if (rejected)
                    {
                        return;
                    }
                    int top = 0;
                    // Signature is null only until the first chunk of at least four bytes arrives;
                    // e.g. a 10-byte first chunk yields a 4-byte signature, top = 4 and len = 6
                    // bytes left for commands.
                    if (member.Signature == null)
                    {
                        // A first chunk shorter than four bytes is logged and dropped with
                        // Signature still null, so the next chunk is read as the signature again.
                        if (len >= 4)
                        {
                            member.Signature = Encoding.ASCII.GetString(buffer, 0, 4);
                            if (!member.Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _en)) &&
                                 !member.Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _jp)))
                            {
                                LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.Error);
                                // The flag and the Members removal come before Destroy, so if the
                                // disconnect handler runs afterward it finds no entry and
                                // broadcasts no bye.
                                rejected = true;
                                lock (this)
                                {
                                    Members.Remove(endpoint);
                                }
                                endpoint.Destroy();

                                return;
                            }
                            top = 4;
                            len -= 4;
                        }
                        else
                        {
                            LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.Error);
                            return;
                        }
                    }

                    LogWriter.Instance.Out("Server Receive:[" + len.ToString() + " bytes]", LogWriter.LogLevel.Debug);
                    char[] chars = new char[decoder.GetCharCount(buffer, top, len)];
                    int charLen = decoder.GetChars(buffer, top, len, chars, 0);
                    // Commands returned by Input are handled one after another, in order.
                    foreach (LobbyCommand command in commandBuffer.Input(new string(chars, 0, charLen)))
                    {
                        // The _server check is made per command, so once Shutdown has cleared it
                        // the rest of a chunk's commands are not dispatched.
                        if (_receiveTable.ContainsKey(command.GetMessageType()) && _server != null)
                        {
                            _receiveTable[command.GetMessageType()]?.Invoke(endpoint, command);
                        }
                    }

                    return;
                };

                // A member still registered at disconnect is announced to its app with a bye
                // carrying its name and removed from every app; the broadcast runs while the entry
                // is still in Members, then the entry is dropped.
                client.OnDisconnect += delegate (TcpEndPoint endpoint)
                {
                    lock (this)
                    {
                        if (Members.ContainsKey(endpoint))
                        {
                            LobbyCommandBye bye = new LobbyCommandBye() { MemberName = Members[endpoint].Name };
                            SendToApp(Members[endpoint], bye);
                            foreach (LobbyApp app in _apps)
                            {
                                app.RemoveMember(Members[endpoint]);
                            }

                            Members.Remove(endpoint);
                        }

                        // Runs on every disconnect, even for a connection that was never
                        // registered, and can drop the app this member just left if it is
                        // non-public and now empty.
                        RemoveEmptyApps();
                    }

                    LogWriter.Instance.Out("Total:[" + Members.Count().ToString() + "]", LogWriter.LogLevel.Info);
                    return;
                };

                return true;
            };
            _server.OnError = delegate (TcpEndPoint.ErrorCode error)
            {
                OnError?.Invoke(error);
                return;
            };

            _server.Start(LobbyPort);
        }

        /// <summary>
        /// Clearing _server stops dispatch in the receive handlers and lets Start create a fresh
        /// server later.
        /// </summary>
        public void Shutdown()
        {
            if (_server != null) { _server.Shutdown(); _server = null; }
        }

        /// <summary>
        /// App names are unique without regard to case; a new app gets the command's Room as its
        /// room name and an empty message table, and the requester gets no reply on success.
        /// </summary>
        private void OnCreateApp(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCreateApp createAppCommand = command as LobbyCommandCreateApp;

            lock (this)
            {
                if (_apps.Where(x => x.Name.Equals(createAppCommand.App, StringComparison.OrdinalIgnoreCase)).Count() > 0)
                {
                    SendError(client, "AppFound");
                    return;
                }
                _apps.Add(new LobbyApp(createAppCommand.App, false, createAppCommand.Room, new Dictionary<string, string>()));
            }
        }

        /// <summary>
        /// An app is removed only when its name matches, it is not public and it has no members; in
        /// every case the requester gets no reply.
        /// </summary>
        private void OnDestroyApp(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDestroyApp destroyAppCommand = command as LobbyCommandDestroyApp;
            lock (this)
            {
                if (_apps.Where(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase)).Count() == 0)
                {
                    return;
                }

                _apps.RemoveAll(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase) && !x.PublicApp && x.Members.Count() == 0);
            }
        }

        /// <summary>
        /// Each check below replies with a localized error and then Disconnected before any member
        /// state is touched; the checks run in the order version, app, duplicate name, credentials,
        /// default room.
        /// </summary>
        private void OnJoin(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandJoin joinCommand = command as LobbyCommandJoin;

            lock (this)
            {
                // The version is read as an integer, so "299" is refused and "300" or higher
                // passes.
                if (int.Parse(joinCommand.Version) < 300)
                {
                    LogWriter.Instance.Out("Error: Old version [" + joinCommand.Version + "]", LogWriter.LogLevel.Error);
                    SendError(client, "ErrorVersion");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return;
                }

                var searchApps = _apps.Where(x => x.Name.Equals(joinCommand.AppName, StringComparison.OrdinalIgnoreCase));
                if (searchApps.Count() == 0)
                {
                    LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
                    SendError(client, "WrongApp");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return;
                }
                LobbyApp app = searchApps.First();

                // Names must be unique only within one app, compared without regard to case; the
                // same name may join a different app.
                if (app.Members.Where(x => x.Name.Equals(joinCommand.MemberName, StringComparison.OrdinalIgnoreCase)).Count() > 0)
                {
                    LogWriter.Instance.Out("Error: Same name [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
                    SendError(client, "SameName");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return;
                }

                User user = getUser(app.Name, joinCommand.MemberName, joinCommand.Password);
                if (user == null)
                {
                    LogWriter.Instance.Out("Error: Password error [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
                    SendError(client, "WrongUserNamePassword");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return;
                }

                // Every joiner is placed in the app's default room named by RoomName; if that room
                // is absent the join fails with the WrongApp error.
                var searchRooms = app.Rooms.Where(x => x.Name.Equals(app.RoomName, StringComparison.OrdinalIgnoreCase));
                if (searchRooms.Count() == 0)
                {
                    LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
                    SendError(client, "WrongApp");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return;
                }
                LobbyRoom room = searchRooms.First();
                // Both lists are sent before the joiner is added, so the member list excludes the
                // joiner, who then learns of itself from the join broadcast below.
                SendToMember(client, new LobbyCommandRoom() { Rooms = app.Rooms.ToList() });
                SendToMember(client, new LobbyCommandMember() { Members = app.Members.ToList() });

                Members[client].App = app.Name;
                Members[client].Room = room.Name;
                Members[client].Name = joinCommand.MemberName;
                Members[client].Color = joinCommand.Color;
                Members[client].Status = joinCommand.Status;
                Members[client].Info = joinCommand.Info;
                Members[client].Platform = joinCommand.Platform;
                Members[client].Link = user.Link;
                Members[client].AppVersion = joinCommand.AppVersion;
                // A member that sends no address (an Internet host) is reached at the one it joined from.
                Members[client].Address = string.IsNullOrEmpty(joinCommand.Address) ? client.Address.Substring(0, client.Address.LastIndexOf(':')).Trim('[', ']') : joinCommand.Address;
                Members[client].CanHost = joinCommand.CanHost;
                Members[client].ID = joinCommand.ID;
                Members[client].Server = joinCommand.Server;

                app.AddMember(Members[client]);

                // The client's own join command is reused as the announcement: the version becomes
                // the server's, the password is blanked so it never reaches other members, and the
                // resolved address replaces the sent one.
                joinCommand.Version = LobbyVersion.ToString();
                joinCommand.Password = "";
                joinCommand.Platform = Members[client].Platform;
                joinCommand.Address = Members[client].Address;
                // The joiner is in the app by now, so this announcement reaches the joiner as
                // well.
                SendToApp(Members[client], joinCommand);
                LogWriter.Instance.Out("Login. ["+joinCommand.MemberName + "]", LogWriter.LogLevel.Info);
                LogWriter.Instance.Out("Total:[" + Members.Count().ToString() + "]", LogWriter.LogLevel.Info);

                room.AddMember(Members[client]);
                SendToApp(Members[client], new LobbyCommandJoinRoom() { Room = room.Name, MemberName = Members[client].Name });

                SendToMember(client, new LobbyCommandConnected());

                // The app message is picked from the "en" or "jp" entry according to which
                // Lobby_Meta culture the connection's signature matched, and is sent only to the
                // joiner.
                if (app.Message.Count() > 0)
                {
                    string message = "";
                    if (Members[client].Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _en)))
                    {
                        message = app.Message["en"];
                    }
                    else if (Members[client].Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _jp)))
                    {
                        message = app.Message["jp"];
                    }
                    SendToMember(client, new LobbyCommandSystem() { Message = message });
                }
            }
        }

        /// <summary>
        /// ChangeUser looks the user up by the current name, so it must run before Name is replaced
        /// with NewName; the broadcast copy has its password blanked first.
        /// </summary>
        private void OnChange(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandChange changeCommand = command as LobbyCommandChange;
            ChangeUser(Members[client].App, Members[client].Name, changeCommand.Password, changeCommand.Link);
            changeCommand.Password = "";
            SendToApp(Members[client], changeCommand);

            Members[client].Name = changeCommand.NewName;
            Members[client].Color = changeCommand.Color;
            Members[client].Status = changeCommand.Status;
            Members[client].Info = changeCommand.Info;
            Members[client].Link = changeCommand.Link;
            Members[client].AppVersion = changeCommand.AppVersion;
        }

        /// <summary>
        /// The bye is broadcast with the name held by the server, and Disconnected is sent even for
        /// an unregistered connection; the Members entry itself is removed only by the disconnect
        /// handler.
        /// </summary>
        private void OnBye(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandBye byeCommand = command as LobbyCommandBye;

            lock (this)
            {
                if (Members.ContainsKey(client))
                {
                    byeCommand.MemberName = Members[client].Name;
                    SendToApp(Members[client], byeCommand);
                    LogWriter.Instance.Out("Logout. [" + byeCommand.MemberName + "]", LogWriter.LogLevel.Info);
                }
            }
            SendToMember(client, new LobbyCommandDisconnected());
        }

        /// <summary>
        /// The broadcast name always comes from the server's record of this connection, whatever
        /// name the client put in the command.
        /// </summary>
        private void OnSend(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandSend sendCommand = command as LobbyCommandSend;
            sendCommand.MemberName = Members[client].Name;

            SendToRoom(Members[client], sendCommand);
        }

        /// <summary>
        /// A member already hosting or connected gets CantHost; a host always takes order 1.
        /// </summary>
        private void OnHost(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandHost hostCommand = command as LobbyCommandHost;

            if (Members[client].Host || Members[client].Connect)
            {
                SendError(client, "CantHost");
                return;
            }

            lock (this)
            {
                Members[client].Host = true;
                Members[client].Order = 1;
                Members[client].IsGallery = hostCommand.IsGallery;
            }

            hostCommand.MemberName = Members[client].Name;
            SendToApp(Members[client], hostCommand);
        }

        /// <summary>
        /// The host is found by exact, case-sensitive name among all members of every app, while
        /// seats are counted by ConnectTo name without regard to case and exclude gallery members.
        /// </summary>
        private void OnConnect(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandConnect connectCommand = command as LobbyCommandConnect;

            if (Members[client].Host || Members[client].Connect)
            {
                SendError(client, "CantConnect");
                return;
            }

            lock (this)
            {
                // Both queries are lazy and are evaluated by Count and First below, still inside
                // the lock.
                var searchMembers = Members.Where(x => x.Value.Name.Equals(connectCommand.Host));
                var searchConnected = Members.Where(x => x.Value.ConnectTo != null && 
                                                         x.Value.ConnectTo.Name.Equals(connectCommand.Host, StringComparison.OrdinalIgnoreCase) &&
                                                         !x.Value.IsGallery);
                if (searchMembers.Count() == 0)
                {
                    SendError(client, "MemberNotFound");
                    return;
                }

                var searchHost = searchMembers.First();
                if (!searchHost.Value.Host)
                {
                    SendError(client, "SessionNotFound");
                    return;
                }

                // With MaxPlayer 8, a non-gallery guest is refused once 7 non-gallery members are
                // connected to this host; gallery guests skip the limit.
                if (!connectCommand.IsGallery && searchConnected.Count() >= MaxPlayer - 1)
                {
                    SendError(client, "PlayerLimit");
                    return;
                }
                searchHost = searchMembers.First();
                LobbyMember host = searchHost.Value;
                // The order is computed before Connect and ConnectTo are set, so the guest's own
                // earlier order is not counted as taken.
                Members[client].Order = GetOrder(host, Members[client]);

                Members[client].Connect = true;
                Members[client].ConnectTo = host;
                Members[client].IsGallery = connectCommand.IsGallery;

                // The command is rewritten for broadcast: Host and Room are blanked and both
                // names, the host's address and the assigned order are filled in by the server.
                connectCommand.Host = "";
                connectCommand.Room = "";
                connectCommand.MemberFrom = Members[client].Name;
                connectCommand.MemberTo = host.Name;
                connectCommand.AddressTo = host.Address;
                connectCommand.Order = Members[client].Order;

                SendToApp(Members[client], connectCommand);
            }
        }

        /// <summary>
        /// Returns the lowest order from 2 to MaxPlayer not yet held by a member connected to this
        /// host, gallery members included; e.g. with 2 and 4 taken it returns 3, and with all of 2
        /// to 8 taken it returns 9. OnConnect refuses hosts earlier, so the guest.Host branch is
        /// not reached from there.
        /// </summary>
        private int GetOrder(LobbyMember host, LobbyMember guest)
        {
            if (guest.Host)
            {
                return 1;
            }

            var searchOrder = Members.Values.Where(x => x.ConnectTo == host).OrderBy(x => x.Order).Select(x => x.Order);
            for (int i = 2; i < MaxPlayer + 1; i++)
            {
                if (!searchOrder.Contains(i))
                {
                    return i;
                }
            }

            return MaxPlayer + 1;
        }

        /// <summary>
        /// Only a registered connection is processed; its member state is reset by Cancel and the
        /// cancel is broadcast to its room with the server's name for it.
        /// </summary>
        private void OnCancel(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCancel cancelCommand = command as LobbyCommandCancel;

            if (Members.ContainsKey(client))
            {
                Members[client].Cancel();

                cancelCommand.MemberName = Members[client].Name;
                SendToRoom(Members[client], cancelCommand);
            }
        }

        /// <summary>
        /// On success the command is echoed only to the requester with its password blanked; an
        /// unknown app and a taken name both come back as UserExist.
        /// </summary>
        private void OnCreateUser(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCreateUser createUserCommand = command as LobbyCommandCreateUser;
            if (CreateUser(createUserCommand.App, createUserCommand.Name, createUserCommand.Password, createUserCommand.Link))
            {
                createUserCommand.Password = "";
                SendToMember(client, createUserCommand);
            }
            else
            {
                SendError(client, "UserExist");
            }
        }

        private void OnDeleteUser(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDeleteUser deleteUserCommand = command as LobbyCommandDeleteUser;
            DeleteUser(deleteUserCommand.App, deleteUserCommand.Name);
        }

        /// <summary>
        /// The member's state is updated before the start is broadcast to its room under the
        /// server's name for it.
        /// </summary>
        private void OnGameStart(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandGameStart gameStartCommand = command as LobbyCommandGameStart;
            Members[client].GameStart();
            gameStartCommand.MemberName = Members[client].Name;
            SendToRoom(Members[client], gameStartCommand);
        }

        /// <summary>
        /// The member's state is updated before the game over is broadcast to its room under the
        /// server's name for it.
        /// </summary>
        private void OnGameOver(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandGameOver gameOverCommand = command as LobbyCommandGameOver;
            Members[client].GameOver();
            gameOverCommand.MemberName = Members[client].Name;
            SendToRoom(Members[client], gameOverCommand);
        }

        /// <summary>
        /// The sender's app must match exactly one entry and room names must be unique within it
        /// without regard to case; the creator is not moved into the new room.
        /// </summary>
        private void OnCreateRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCreateRoom createRoomCommand = command as LobbyCommandCreateRoom;
            lock (this)
            {
                var searchApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (searchApps.Count() != 1)
                {
                    SendError(client, "RoomNotFound");
                    return;
                }
                LobbyApp app = searchApps.First();

                if (app.Rooms.Where(x => x.Name.Equals(createRoomCommand.Room, StringComparison.OrdinalIgnoreCase)).Count() > 0)
                {
                    SendError(client, "RoomFound");
                    return;
                }

                app.AddRoom(new LobbyRoom() { Name = createRoomCommand.Room, Password = createRoomCommand.Password , Message = createRoomCommand.Message });
            }

            // The stored room keeps its real password and message, while the broadcast shows only
            // whether it is locked: "" becomes "OFF" and "abc" becomes "ON".
            createRoomCommand.Password = createRoomCommand.Password.Equals(string.Empty) ? "OFF" : "ON";
            createRoomCommand.Message = "";
            SendToApp(Members[client], createRoomCommand);

            LogWriter.Instance.Out("Room information:[" + createRoomCommand.Room + "]", LogWriter.LogLevel.Info);
        }

        /// <summary>
        /// Nothing is sent back in any case, whether the room was removed or not found.
        /// </summary>
        private void OnDestroyRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDestroyRoom destroyRoomCommand = command as LobbyCommandDestroyRoom;
            lock (this)
            {
                var searchApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (searchApps.Count() != 1)
                {
                    return;
                }
                LobbyApp app = searchApps.First();

                var searchRooms = app.Rooms.Where(x => x.Name.Equals(destroyRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (searchRooms.Count() == 0)
                {
                    return;
                }

                app.RemoveRoom(searchRooms.First());
            }
        }

        /// <summary>
        /// The room name is matched without regard to case, but the password must match exactly; on
        /// success the member is added to the room and its Room field takes the name as the client
        /// sent it.
        /// </summary>
        private void OnJoinRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandJoinRoom joinRoomCommand = command as LobbyCommandJoinRoom;
            lock (this)
            {
                var searchApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (searchApps.Count() != 1)
                {
                    return;
                }
                LobbyApp app = searchApps.First();

                var searchRooms = app.Rooms.Where(x => x.Name.Equals(joinRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (searchRooms.Count() == 0)
                {
                    SendError(client, "RoomNotFound");
                    return;
                }
                LobbyRoom room = searchRooms.First();

                if (room.Password != joinRoomCommand.Password)
                {
                    SendError(client, "WrongRoomPassword");
                    return;
                }
                room.AddMember(Members[client]);

                Members[client].Room = joinRoomCommand.Room;

                joinRoomCommand.Password = "";
                joinRoomCommand.MemberName = Members[client].Name;
                SendToApp(Members[client], joinRoomCommand);
                // The room message goes only to the joiner, and only when it is not empty.
                if (!searchRooms.First().Message.Equals(string.Empty))
                {
                    SendToMember(client, new LobbyCommandSystem() { Message = room.Message });
                }

            }
        }

        /// <summary>
        /// The member leaves the named room, the app is told with the server's name for it, and
        /// then the app's RemoveEmptyRooms is given this member.
        /// </summary>
        private void OnQuitRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandQuitRoom quitRoomCommand = command as LobbyCommandQuitRoom;

            lock (this)
            {
                var searchApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (searchApps.Count() != 1)
                {
                    return;
                }
                LobbyApp app = searchApps.First();

                var searchRooms = app.Rooms.Where(x => x.Name.Equals(quitRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (searchRooms.Count() == 0)
                {
                    LogWriter.Instance.Out("Not exist room:[" + quitRoomCommand.Room + "]", LogWriter.LogLevel.Info);
                    return;
                }

                searchRooms.First().RemoveMember(Members[client]);

                quitRoomCommand.MemberName = Members[client].Name;
                SendToApp(Members[client], quitRoomCommand);

                app.RemoveEmptyRooms(Members[client]);
            }
        }

        /// <summary>
        /// A ping needs only to be received and dispatched; nothing is changed or sent back.
        /// </summary>
        private void OnPing(TcpEndPoint client, LobbyCommand command)
        {
        }

        /// <summary>
        /// Recipients are every member whose App equals the sender's without regard to case, the
        /// sender included; the set is copied under the lock and sends happen after it is released.
        /// A sender with no App reaches nobody.
        /// </summary>
        public void SendToApp(LobbyMember memberFrom, LobbyCommand command)
        {
            Dictionary<TcpEndPoint, LobbyMember> MembersCopy = new Dictionary<TcpEndPoint, LobbyMember>();

            lock (this)
            {
                foreach (KeyValuePair<TcpEndPoint, LobbyMember> kvp in Members)
                {
                    if (memberFrom.App != null && memberFrom.App.Equals(kvp.Value.App, StringComparison.OrdinalIgnoreCase))
                    {
                        MembersCopy.Add(kvp.Key, kvp.Value);
                    }
                }
            }

            foreach (KeyValuePair<TcpEndPoint, LobbyMember> kvp in MembersCopy)
            {
                SendToMember(kvp.Key, command);
            }
        }

        /// <summary>
        /// A sender with no room gets the command echoed back only to itself; otherwise recipients
        /// share the sender's app and, compared with case, its room name.
        /// </summary>
        private void SendToRoom(LobbyMember memberFrom, LobbyCommand command)
        {
            if (memberFrom.Room == null)
            {
                var sender = Members.Where(x => x.Value == memberFrom).First();
                SendToMember(sender.Key, command);
                return;
            }

            Dictionary<TcpEndPoint, LobbyMember> MembersCopy = new Dictionary<TcpEndPoint, LobbyMember>();

            lock (this)
            {
                foreach (KeyValuePair<TcpEndPoint, LobbyMember> kvp in Members)
                {
                    if (memberFrom.App != null && memberFrom.App.Equals(kvp.Value.App, StringComparison.OrdinalIgnoreCase) &&
                       memberFrom.Room.Equals(kvp.Value.Room))
                    {
                        MembersCopy.Add(kvp.Key, kvp.Value);
                    }
                }
            }

            foreach (KeyValuePair<TcpEndPoint, LobbyMember> kvp in MembersCopy)
            {
                SendToMember(kvp.Key, command);
            }
        }

        /// <summary>
        /// Every command is serialized by a fresh builder, encoded as UTF-8 and written with a
        /// single Send call.
        /// </summary>
        private void SendToMember(TcpEndPoint sendto, LobbyCommand command)
        {
            LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();

            byte[] buffer = Encoding.UTF8.GetBytes(commandBuffer.Output(command));
            LogWriter.Instance.Out("Server Send:[" + commandBuffer.Output(command) + "]", LogWriter.LogLevel.Debug);
            sendto.Send(buffer, buffer.Length);
        }

        /// <summary>
        /// The message text comes from the resource "Lobby_" plus the name, e.g. "UserExist" reads
        /// "Lobby_UserExist", in the culture whose Lobby_Meta matched this connection's signature.
        /// </summary>
        private void SendError(TcpEndPoint sendto, String name)
        {
            System.Globalization.CultureInfo ci = null;
            if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _en)))
            {
                ci = _en;
            }
            else if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString("Lobby_Meta", _jp)))
            {
                ci = _jp;
            }
            SendToMember(sendto, new LobbyCommandError() { Message = ResourceManager.Instance.GetString("Lobby_" + name, ci) });
        }

        /// <summary>
        /// Fails when the app name does not match exactly one app or the user name is taken; the
        /// check and the add happen under one lock on the app, as every Users access in this class
        /// does.
        /// </summary>
        private bool CreateUser(String appName, String user, String password, String link)
        {
            var appsearch = _apps.Where(x => x.Name.Equals(appName, StringComparison.OrdinalIgnoreCase));
            if (appsearch.Count() != 1)
            {
                return false;
            }

            LobbyApp app = appsearch.First();
            lock (app)
            {
                if (app.Users.ContainsKey(user))
                {
                    return false;
                }
                app.Users.Add(user, new User() { Name = user, Password = password, Link = link });
            }

            return true;
        }

        private bool DeleteUser(String appname, String user)
        {
            var appsearch = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
            if (appsearch.Count() != 1)
            {
                return false;
            }
            LobbyApp app = appsearch.First();

            return true;
        }

        /// <summary>
        /// Returns null when the app does not match exactly one entry or a registered name has the
        /// wrong password; an unregistered name gets a new User holding only its Name, so its Link
        /// is unset.
        /// </summary>
        private User getUser(String appname, String user, String password)
        {
            var appsearch = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
            if (appsearch.Count() != 1)
            {
                return null;
            }

            LobbyApp app = appsearch.First();
            // A registered name joins only with its password; any other name joins as it is.
            lock (app)
            {
                if (app.Users.TryGetValue(user, out User registered))
                {
                    return registered.Password == password ? registered : null;
                }
            }

            return new User()
            {
                Name = user
            };
        }

        /// <summary>
        /// Only a registered user's link is changed; the result is true whenever the app is found,
        /// registered or not.
        /// </summary>
        private bool ChangeUser(String appname, String user, String password, String link)
        {
            var appsearch = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
            if (appsearch.Count() != 1)
            {
                return false;
            }
            LobbyApp app = appsearch.First();
            lock (app)
            {
                if (app.Users.TryGetValue(user, out User registered))
                {
                    registered.Link = link;
                }
            }

            return true;
        }

        /// <summary>
        /// Candidates are non-public apps with no members, gathered under the lock and removed from
        /// the list after it is released.
        /// </summary>
        public void RemoveEmptyApps()
        {
            List<LobbyApp> _removes = new List<LobbyApp>();
            lock (this)
            {
                foreach (LobbyApp app in _apps)
                {
                    if (app.Members.Count() == 0 && !app.PublicApp)
                    {
                        _removes.Add(app);
                    }
                }
            }

            foreach (LobbyApp app in _removes)
            {
                _apps.Remove(app);
            }
        }
    }
}
