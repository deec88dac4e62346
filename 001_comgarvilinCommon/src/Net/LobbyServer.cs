/*
 * Runs a TCP lobby that checks a four-byte signature at the start of each connection, then turns
 * the rest of the stream into lobby commands and dispatches them by message type to handler
 * methods. State for each connection lives in Members, keyed by endpoint. The shared app list
 * holds apps, their rooms, their members and their registered users. Handlers update that state
 * and relay commands to everyone in the sender's app, to everyone in the sender's room, or to the
 * sender alone. Most changes to Members and the app list happen under lock(this), while user
 * records are guarded by locking the individual app. Start must run before any traffic flows, and
 * error replies are resource strings in the language matched by the client's signature.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    public class LobbyServer
    {
        /// <summary>
        /// Written back into every broadcast join command. OnJoin compares client versions against
        /// the literal 300, so changing this value does not move that threshold.
        /// </summary>
        public static int LobbyVersion = 300;
        /// <summary>
        /// Port that Start passes to TcpServer.Start.
        /// </summary>
        public static int LobbyPort = 56730;
        /// <summary>
        /// Limits one hosted session, host included. OnConnect refuses a guest once MaxPlayer - 1
        /// members already point at the host, and GetOrder hands guests the orders 2 through
        /// MaxPlayer.
        /// </summary>
        public static int MaxPlayer = 8;

        private TcpServer _server;

        /// <summary>
        /// Maps the string from LobbyCommand.GetMessageType to its handler. Message types missing
        /// from this table are dropped without a reply, and the dispatcher never reads the
        /// handler's bool result.
        /// </summary>
        private Dictionary<string, OnReceive> _receiveTable;
        /// <summary>
        /// The same list instance the constructor receives, so the caller shares it. Entries are
        /// added by createapp and removed by destroyapp and RemoveEmptyApps while the server runs.
        /// </summary>
        private List<LobbyApp> _apps;

        private delegate bool OnReceive(TcpEndPoint client, LobbyCommand commands);

        public delegate void ErrorCallback(string message);
        public ErrorCallback OnError;

        /// <summary>
        /// Holds one entry per accepted connection, added before any data arrives. The member
        /// starts blank until OnJoin fills in its app, room, name and the other fields.
        /// </summary>
        private Dictionary<TcpEndPoint, LobbyMember> Members { get; set; }

        /// <summary>
        /// Both cultures are used to fetch the "Lobby_Meta" resource. A client's signature must
        /// equal one of the two localized values, and the one it matches picks the language for its
        /// error and welcome messages.
        /// </summary>
        private System.Globalization.CultureInfo _en = new System.Globalization.CultureInfo("en-US");
        private System.Globalization.CultureInfo _jp = new System.Globalization.CultureInfo("ja-JP");

        /// <summary>
        /// Gives every supplied app a Lobby back-reference to this server and builds the dispatch
        /// table. No socket is opened until Start.
        /// </summary>
        public LobbyServer(List<LobbyApp> apps)
        {
            Members = new Dictionary<TcpEndPoint, LobbyMember>();

            _apps = apps;
            foreach(LobbyApp app in _apps)
            {
                app.Lobby = this;
            }

            // The keys are looked up with the dictionary's default comparer, which is
            // case-sensitive and ordinal, so "Join" would not reach OnJoin. "p" is the ping, which
            // needs no action.
            _receiveTable = new Dictionary<string, OnReceive>{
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

        public void Start()
        {
            // A second Start while running does nothing. After Shutdown clears _server, Start
            // builds a fresh TcpServer.
            if (_server != null)
            {
                return;
            }

            _server = new TcpServer("LobbyServer");
            // Runs once per accepted connection. It registers the member, then attaches that
            // connection's receive and disconnect handlers, which share the member object and the
            // command builder through the closure.
            _server.OnAddClient += (TcpEndPoint client) =>
            {
                // Init member infomation.
                LobbyMember member = new LobbyMember();
                // Members is also read and changed by handlers and broadcasts that lock this, so
                // adding the entry takes the same lock.
                lock (this)
                {
                    Members.Add(client, member);
                }

                // Created once per connection and reused for every packet from it, so any text it
                // keeps between Input calls belongs to this client alone.
                LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
                client.OnReceive += (TcpEndPoint endpoint, byte[] buffer, int len) =>
                {
                    // Offset in the buffer where command text begins. It is 0 for every packet
                    // except the first, where the 4 signature bytes are skipped.
                    int start = 0;

                    // Receive header
                    if (member.Signature == null)
                    {
                        // The signature must arrive whole in the first packet. Example: a first
                        // packet of 10 bytes gives the signature from bytes 0-3, then start = 4
                        // and len = 6 bytes of command text.
                        if (len >= 4)
                        {
                            member.Signature = Encoding.ASCII.GetString(buffer, 0, 4);
                            // The signature is accepted if it equals either the en-US or the ja-JP
                            // value of the "Lobby_Meta" resource. A signature matching neither is
                            // logged as an error.
                            if (!member.Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _en)) &&
                                !member.Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _jp)))
                            {
                                LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.levelError);

                                // Disconnect.
                                lock (this)
                                {
                                    // Dropping the entry keeps this endpoint out of app and room
                                    // broadcasts, which iterate Members. Signature is already set,
                                    // so later packets skip this header block.
                                    Members.Remove(endpoint);
                                }
                                return;
                            }
                            start = 4;
                            len = len - 4;
                        }
                        else
                        {
                            // With fewer than 4 bytes, Signature stays null, so the next packet
                            // from this client is again read as carrying the header.
                            LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.levelError);
                            return;
                        }
                    }

                    LogWriter.Instance.Out("Server Receive:[" + Encoding.UTF8.GetString(buffer, start, len) + "]", LogWriter.LogLevel.levelMore);

                    // Receive message.
                    IEnumerable<LobbyCommand> commands = commandBuffer.Input(Encoding.UTF8.GetString(buffer, start, len));
                    // Commands are handled one by one in the order Input returns them, on the
                    // thread that raised this receive event.
                    foreach(LobbyCommand command in commands)
                    {
                        if (_receiveTable.ContainsKey(command.GetMessageType()))
                        {
                            OnReceive onReceiveCallback = _receiveTable[command.GetMessageType()];
                            if (onReceiveCallback != null)
                            {
                                onReceiveCallback(endpoint, command);
                            }
                        }
                    }
                };

                // Under a single lock, this handler broadcasts a bye to the member's app, removes
                // the member from every app and drops its entry. The bye goes out before removal,
                // while the member's App is still set.
                client.OnDisconnect += (TcpEndPoint endpoint) =>
                {
                    lock (this)
                    {
                        if (Members.ContainsKey(endpoint))
                        {
                            LobbyCommandBye byeCommand = new LobbyCommandBye();
                            byeCommand.MemberName = Members[endpoint].Name;
                            SendToApp(Members[endpoint], byeCommand);

                            foreach(LobbyApp app in _apps)
                            {
                                app.RemoveMember(Members[endpoint]);
                            }

                            Members.Remove(endpoint);
                        }
                        // RemoveEmptyApps takes lock(this) again. Monitor locks are re-entrant on
                        // the same thread, so the nested lock does not block here.
                        RemoveEmptyApps();
                    }
                    LogWriter.Instance.Out("Total:[" + Members.Count() + "]", LogWriter.LogLevel.levelNormal);
                };
            };

            // Forwards the TcpServer's error text to OnError, if anyone has subscribed.
            _server.OnError = (string message) =>
            {
                if (OnError != null)
                {
                    OnError(message);
                }
            };

            _server.Start(LobbyPort);
        }

        /// <summary>
        /// Stops the listener and clears _server, so a later Start creates a new server.
        /// </summary>
        public void Shutdown()
        {
            if (_server != null)
            {
                _server.Shutdown();
                _server = null;
            }
        }

        #region OnReceive Callbacks.
        /// <summary>
        /// App names are unique without regard to case, so "Chess" and "chess" clash. A clash
        /// answers the sender with the AppFound error and adds nothing. A new app takes the
        /// command's Room value and an empty message dictionary, and no reply is sent on success.
        /// </summary>
        private bool OnCreateApp(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCreateApp createAppCommand = command as LobbyCommandCreateApp;

            lock (this)
            {
                if (_apps.Count(x => x.Name.Equals(createAppCommand.App, StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    SendError(client, "AppFound");
                    return true;
                }

                _apps.Add(new LobbyApp(createAppCommand.App, false, createAppCommand.Room, new Dictionary<string, string>()));
            }

            return true;
        }

        /// <summary>
        /// Removes every app whose name matches without regard to case, and sends no reply either
        /// way. Members already attached to a removed app keep its name in their App field.
        /// </summary>
        private bool OnDestroyApp(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDestroyApp destroyAppCommand = command as LobbyCommandDestroyApp;

            lock (this)
            {
                if (_apps.Count(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    return true;
                }

                _apps.RemoveAll(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase));
            }

            return true;
        }

        /// <summary>
        /// Checks, in order, the version, that the app exists, that the name is free and the
        /// password, then the app's default room. Each failure sends an error code plus
        /// Disconnected. On success the member record is filled and registered with the app and
        /// room, and the join is broadcast. The whole sequence runs under lock(this).
        /// </summary>
        private bool OnJoin(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandJoin joinCommand = command as LobbyCommandJoin;

            lock (this)
            {
                // A non-numeric Version makes Int32.Parse throw, and this method does not catch
                // it.
                if (Int32.Parse(joinCommand.Version) < 300)
                {
                    LogWriter.Instance.Out("Error: Old version [" + joinCommand.Version + "]", LogWriter.LogLevel.levelError);
                    SendError(client, "ErrorVersion");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return true;
                }

                // The app is matched by name without regard to case, and only the first match is
                // used.
                var thisApps = _apps.Where(x => x.Name.Equals(joinCommand.AppName, StringComparison.OrdinalIgnoreCase));
                if (thisApps.Count() == 0)
                {
                    LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.levelError);
                    SendError(client, "WrongApp");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return true;
                }
                LobbyApp app = thisApps.First();

                // Names are unique per app without regard to case, so "Bob" is refused while "bob"
                // is logged in.
                if (app.Members.Count(x => x.Name.Equals(joinCommand.MemberName, StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    LogWriter.Instance.Out("Error: Same name [" + joinCommand.MemberName + "]", LogWriter.LogLevel.levelError);
                    SendError(client, "SameName");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return true;
                }

                // getUser returns null for a registered name with a wrong password, or when the
                // app name does not match exactly one app.
                User user = getUser(app.Name, joinCommand.MemberName, joinCommand.Password);
                if (user == null)
                {
                    LogWriter.Instance.Out("Error: Password error [" + joinCommand.MemberName + "]", LogWriter.LogLevel.levelError);
                    SendError(client, "WrongUserNamePassword");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return true;
                }

                // A newly joined member always lands in the app's RoomName room. If that room is
                // missing, the join is refused with the same WrongApp code.
                var thisRooms = app.Rooms.Where(x => x.Name.Equals(app.RoomName, StringComparison.OrdinalIgnoreCase));
                if (thisRooms.Count() == 0)
                {
                    LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.levelError);
                    SendError(client, "WrongApp");
                    SendToMember(client, new LobbyCommandDisconnected());
                    return true;
                }
                LobbyRoom room = thisRooms.First();
                
                // The room and member lists are sent before this member is added, so the member
                // list holds only the members already present.
                SendToMember(client, new LobbyCommandRoom() { Rooms = app.Rooms.ToList() });
                SendToMember(client, new LobbyCommandMember() { Members = app.Members.ToList() });

                // Link comes from the user record, not the command. The record made for an
                // unregistered name is created with Name alone.
                Members[client].App = app.Name;
                Members[client].Room = room.Name;
                Members[client].Name = joinCommand.MemberName;
                Members[client].Color = joinCommand.Color;
                Members[client].Status = joinCommand.Status;
                Members[client].Info = joinCommand.Info;
                Members[client].Link = user.Link;
                Members[client].AppVersion = joinCommand.AppVersion;
                Members[client].Address = joinCommand.Address;
                Members[client].CanHost = joinCommand.CanHost;

                app.AddMember(Members[client]);

                // The incoming join command is reused as the broadcast: the server version
                // replaces the client's, the password is blanked so it is never relayed, and Link
                // and Address come from the stored record. The newcomer is in the app by now, so
                // it receives its own join as well.
                joinCommand.Version = LobbyVersion.ToString();
                joinCommand.Password = "";
                joinCommand.Link = Members[client].Link;
                joinCommand.Address = Members[client].Address;

                SendToApp(Members[client], joinCommand);
                LogWriter.Instance.Out("Login. [" + joinCommand.MemberName + "]", LogWriter.LogLevel.levelNormal);
                LogWriter.Instance.Out("Total:[" + Members.Count() + "]", LogWriter.LogLevel.levelNormal);

                // The room is joined only after the app-wide join has gone out, and Connected is
                // sent last, once joinroom is broadcast.
                room.AddMember(Members[client]);
                SendToApp(Members[client], new LobbyCommandJoinRoom() { Room = room.Name, MemberName = Members[client].Name });

                SendToMember(client, new LobbyCommandConnected());

                // Send welcome message.
                if (app.Message.Count() > 0)
                {
                    // The text is chosen by which localized signature the member sent. If the
                    // signature matches neither value, message stays empty and an empty system
                    // message is still sent.
                    string message = "";
                    if (Members[client].Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _en)))
                    {
                        // en-US
                        message = app.Message["jp"];
                    }
                    else if (Members[client].Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _jp)))
                    {
                        message = app.Message["en"];
                    }

                    SendToMember(client, new LobbyCommandSystem() { Message = message });
                }
            }

            return true;
        }

        /// <summary>
        /// ChangeUser looks up the registered user by the member's current name, so it must run
        /// before NewName is stored. The broadcast also goes out first, while the record still
        /// holds the old name. Recipients are chosen by App, which this handler leaves unchanged.
        /// </summary>
        private bool OnChange(TcpEndPoint client, LobbyCommand command)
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

            return true;
        }

        /// <summary>
        /// Sends the bye to the member's app and then Disconnected to the client, but keeps the
        /// Members entry. That entry is removed by the OnDisconnect handler when the socket closes.
        /// Disconnected is sent even for an unknown endpoint.
        /// </summary>
        private bool OnBye(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandBye byeCommand = command as LobbyCommandBye;

            lock (this)
            {
                if (Members.ContainsKey(client))
                {
                    byeCommand.MemberName = Members[client].Name;
                    SendToApp(Members[client], byeCommand);
                    LogWriter.Instance.Out("Logout. [" + byeCommand.MemberName + "]", LogWriter.LogLevel.levelNormal);
                }
            }

            SendToMember(client, new LobbyCommandDisconnected());
            return true;
        }

        /// <summary>
        /// The sender's name is stamped from the server record over whatever the client sent. The
        /// message then goes to the sender's room, or back to the sender alone when it has no room.
        /// </summary>
        private bool OnSend(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandSend sendCommand = command as LobbyCommandSend;

            sendCommand.MemberName = Members[client].Name;
            SendToRoom(Members[client], sendCommand);

            return true;
        }

        /// <summary>
        /// A member that is already hosting or already connected to a host gets CantHost. A host
        /// always takes order 1, matching what GetOrder returns for hosts.
        /// </summary>
        private bool OnHost(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandHost hostCommand = command as LobbyCommandHost;

            if (Members[client].Host || Members[client].Connect)
            {
                SendError(client, "CantHost");
                return true;
            }

            lock (this)
            {
                Members[client].Host = true;
                Members[client].Order = 1;
            }

            hostCommand.MemberName = Members[client].Name;
            SendToApp(Members[client], hostCommand);

            return true;
        }

        /// <summary>
        /// Finds the host by name and checks that it is hosting and that its session has room. It
        /// then records the guest's order and link to the host and broadcasts the pairing to the
        /// whole app. The host's Address is included so the guest can reach it.
        /// </summary>
        private bool OnConnect(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandConnect connectCommand = command as LobbyCommandConnect;

            if (Members[client].Host || Members[client].Connect)
            {
                SendError(client, "CantConnect");
                return true;
            }

            lock (this)
            {
                // The host name is matched case-sensitively here, while the guest count below
                // ignores case.
                var target = Members.Where(x => {
                    return x.Value.Name.Equals(connectCommand.Host);
                });

                // クライアント数カウント
                var connectingClients = Members.Where(x =>
                {
                    return x.Value.ConnectTo != null && x.Value.ConnectTo.Name.Equals(connectCommand.Host, StringComparison.OrdinalIgnoreCase);
                });

                // Example with MaxPlayer = 8: when 7 members already have ConnectTo naming this
                // host, the next request gets PlayerLimit.
                if (target.Count() == 0)
                {
                    SendError(client, "MemberNotFound");
                }
                else if (!target.First().Value.Host)
                {
                    SendError(client, "SessionNotFound");
                }
                else if (connectingClients.Count() >= MaxPlayer - 1)
                {
                    SendError(client, "PlayerLimit");
                }
                else
                {
                    LobbyMember targetMember = target.First().Value;
                    // GetOrder runs before ConnectTo is set, so the new guest's own order is not
                    // among those it treats as taken.
                    Members[client].Order = GetOrder(targetMember, Members[client]);
                    Members[client].Connect = true;
                    Members[client].ConnectTo = targetMember;

                    // Host and Room are cleared, and the From, To, Address and Order fields are
                    // filled from the server's records before the broadcast.
                    connectCommand.Host = "";
                    connectCommand.Room = "";
                    connectCommand.MemberFrom = Members[client].Name;
                    connectCommand.MemberTo = targetMember.Name;
                    connectCommand.AddressTo = targetMember.Address;
                    connectCommand.Order = Members[client].Order;

                    SendToApp(Members[client], connectCommand);
                }
            }

            return true;
        }

        /// <summary>
        /// ゲストの順番を取得する
        /// </summary>
        private int GetOrder(LobbyMember host, LobbyMember guest)
        {
            // A host always gets 1. A guest gets the smallest value from 2 to MaxPlayer that no
            // member already connected to this host uses. Example: taken orders {2, 3, 5} give 4.
            // With all of 2 through 8 taken and MaxPlayer = 8, the loop ends and 9 is returned.
            if (guest.Host)
            {
                return 1;
            }

            // ConnectTo is compared by reference, so only members pointing at this exact host
            // object count.
            IEnumerable<int> connects = Members.Values.Where(x => x.ConnectTo == host).OrderBy(x => x.Order).Select(x => x.Order);

            for (int num = 2; num < MaxPlayer + 1; num++)
            {
                if (!(connects.Contains(num)))
                {
                    return num;
                }
            }

            return (MaxPlayer + 1);
        }

        /// <summary>
        /// This is one of the few handlers that checks the endpoint is still in Members. It then
        /// calls the member's Cancel and relays the command, stamped with the member's name, to the
        /// room.
        /// </summary>
        private bool OnCancel(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCancel cancelCommand = command as LobbyCommandCancel;
            
            if (Members.ContainsKey(client))
            {
                Members[client].Cancel();
                cancelCommand.MemberName = Members[client].Name;
                SendToRoom(Members[client], cancelCommand);
            }
            
            return true;
        }

        /// <summary>
        /// On success, only the requester receives the echo, with its password blanked. Any
        /// failure, including an app name that does not match exactly one app, is reported as
        /// UserExist.
        /// </summary>
        private bool OnCreateUser(TcpEndPoint client, LobbyCommand command)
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
            return true;
        }

        /// <summary>
        /// DeleteUser's result is discarded, and the client gets no reply.
        /// </summary>
        private bool OnDeleteUser(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDeleteUser deleteUserCommand = command as LobbyCommandDeleteUser;

            DeleteUser(deleteUserCommand.App, deleteUserCommand.Name);
            return true;
        }

        /// <summary>
        /// Calls the member's GameStart, stamps the sender's name and relays the command to the
        /// room.
        /// </summary>
        private bool OnGameStart(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandGameStart gameStartCommand = command as LobbyCommandGameStart;

            Members[client].GameStart();
            gameStartCommand.MemberName = Members[client].Name;
            SendToRoom(Members[client], gameStartCommand);

            return true;
        }

        /// <summary>
        /// Calls the member's GameOver, stamps the sender's name and relays the command to the
        /// room.
        /// </summary>
        private bool OnGameOver(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandGameOver gameOverCommand = command as LobbyCommandGameOver;

            Members[client].GameOver();
            gameOverCommand.MemberName = Members[client].Name;
            SendToRoom(Members[client], gameOverCommand);

            return true;
        }

        /// <summary>
        /// The app is the sender's current app and must match exactly one entry, otherwise the
        /// reply is RoomNotFound. Room names are unique within an app without regard to case.
        /// </summary>
        private bool OnCreateRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandCreateRoom createRoomCommand = command as LobbyCommandCreateRoom;

            lock(this)
            {
                var thisApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (thisApps.Count() != 1)
                {
                    SendError(client, "RoomNotFound");
                    return true;
                }
                LobbyApp app = thisApps.First();

                if (app.Rooms.Count(x => x.Name.Equals(createRoomCommand.Room, StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    SendError(client, "RoomFound");
                    return true;
                }

                app.AddRoom(new LobbyRoom()
                {
                    Name = createRoomCommand.Room,
                    Password = createRoomCommand.Password,
                    Message = createRoomCommand.Message
                });
            }

            // For the broadcast, the password becomes a flag: an empty password gives "OFF",
            // "secret" gives "ON". The room message is cleared, so only members who join the room
            // see it.
            createRoomCommand.Password = (createRoomCommand.Password.Equals(string.Empty) ? "OFF" : "ON");
            createRoomCommand.Message = "";
            
            SendToApp(Members[client], createRoomCommand);

            LogWriter.Instance.Out("Room information:[" + createRoomCommand.Room + "]", LogWriter.LogLevel.levelNormal);
            return true;
        }

        /// <summary>
        /// Returns false when the sender's app does not match exactly one entry. No reply or
        /// broadcast is sent in any case, and a missing room is ignored.
        /// </summary>
        private bool OnDestroyRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandDestroyRoom destroyRoomCommand = command as LobbyCommandDestroyRoom;

            lock(this)
            {
                var thisApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (thisApps.Count() != 1)
                {
                    return false;
                }
                LobbyApp app = thisApps.First();

                var thisRooms = app.Rooms.Where(x => x.Name.Equals(destroyRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (thisRooms.Count() == 0)
                {
                    return true;
                }
                
                app.RemoveRoom(thisRooms.First());
            }

            return true;
        }

        /// <summary>
        /// The password check uses ordinal, case-sensitive string equality, so a room with an empty
        /// password accepts only an empty password. The join is broadcast app-wide with the
        /// password blanked. A non-empty room message then goes to the joiner alone.
        /// </summary>
        private bool OnJoinRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandJoinRoom joinRoomCommand = command as LobbyCommandJoinRoom;

            lock(this)
            {
                var thisApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (thisApps.Count() != 1)
                {
                    return false;
                }

                var thisRooms = thisApps.First().Rooms.Where(x => x.Name.Equals(joinRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (thisRooms.Count() == 0)
                {
                    SendError(client, "RoomNotFound");
                    return true;
                }
                LobbyRoom room = thisRooms.First();
                
                if (room.Password != joinRoomCommand.Password)
                {
                    SendError(client, "WrongRoomPassword");
                    return true;
                }

                room.AddMember(Members[client]);

                joinRoomCommand.Password = "";
                joinRoomCommand.MemberName = Members[client].Name;
                SendToApp(Members[client], joinRoomCommand);

                // Send welcome message.
                if (!thisRooms.First().Message.Equals(string.Empty))
                {
                    SendToMember(client, new LobbyCommandSystem() { Message = room.Message });
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the member from the named room and broadcasts the quit to the app.
        /// RemoveEmptyRooms is then called with the member. A room that does not exist is only
        /// logged.
        /// </summary>
        private bool OnQuitRoom(TcpEndPoint client, LobbyCommand command)
        {
            LobbyCommandQuitRoom quitRoomCommand = command as LobbyCommandQuitRoom;

            lock(this)
            {
                var thisApps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
                if (thisApps.Count() != 1)
                {
                    return false;
                }
                LobbyApp app = thisApps.First();

                var thisRooms = app.Rooms.Where(x => x.Name.Equals(quitRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
                if (thisRooms.Count() == 0)
                {
                    LogWriter.Instance.Out("Not exist room:[" + quitRoomCommand.Room + "]", LogWriter.LogLevel.levelNormal);
                    return true;
                }
                
                thisRooms.First().RemoveMember(Members[client]);

                quitRoomCommand.MemberName = Members[client].Name;
                SendToApp(Members[client], quitRoomCommand);

                // Remove none used room.
                app.RemoveEmptyRooms(Members[client]);
            }
            
            return true;
        }

        /// <summary>
        /// Pings only need a table entry so they are not dropped as unknown, and they get no reply.
        /// </summary>
        private bool OnPing(TcpEndPoint client, LobbyCommand command)
        {
            // Do nothing.
            return true;
        }
        #endregion

        #region Send to method.
        /// <summary>
        /// アプリ内の全てのメンバーに送る
        /// </summary>
        public void SendToApp(LobbyMember memberFrom, LobbyCommand command)
        {
            // Recipients are copied under the lock and the sends happen after it is released, so
            // no network write runs while Members is locked. The sender is included. A sender with
            // a null App reaches nobody.
            Dictionary<TcpEndPoint, LobbyMember> sendMembers = new Dictionary<TcpEndPoint, LobbyMember>();
            lock (this)
            {
                foreach (KeyValuePair<TcpEndPoint, LobbyMember> pair in Members)
                {
                    if (memberFrom.App != null && memberFrom.App.Equals(pair.Value.App, StringComparison.OrdinalIgnoreCase))
                    {
                        sendMembers.Add(pair.Key, pair.Value);
                    }
                }
            }

            foreach (KeyValuePair<TcpEndPoint, LobbyMember> pair in sendMembers)
            {
                SendToMember(pair.Key, command);
            }
        }

        /// <summary>
        /// ルーム内の全てのメンバーに送る
        /// </summary>
        private void SendToRoom(LobbyMember memberFrom, LobbyCommand command)
        {
            // A member without a room receives its own command back alone. First throws if
            // memberFrom is not in Members.
            if (memberFrom.Room == null)
            {
                KeyValuePair<TcpEndPoint, LobbyMember> target = Members.Where(x => {
                    return x.Value == memberFrom;
                }).First();
                SendToMember(target.Key, command);

                return;
            }

            // Recipients need the same app, compared without regard to case, and the same room,
            // compared with case-sensitive Equals.
            Dictionary<TcpEndPoint, LobbyMember> sendMembers = new Dictionary<TcpEndPoint, LobbyMember>();
            lock (this)
            {
                foreach (KeyValuePair<TcpEndPoint, LobbyMember> pair in Members)
                {
                    if (memberFrom.App != null && memberFrom.App.Equals(pair.Value.App, StringComparison.OrdinalIgnoreCase) && memberFrom.Room.Equals(pair.Value.Room))
                    {
                        sendMembers.Add(pair.Key, pair.Value);
                    }
                }
            }

            foreach (KeyValuePair<TcpEndPoint, LobbyMember> pair in sendMembers)
            {
                SendToMember(pair.Key, command);
            }
        }

        /// <summary>
        /// 指定のメンバーに送る
        /// </summary>
        private void SendToMember(TcpEndPoint sendto, LobbyCommand command)
        {
            // The command is serialized by LobbyCommandBuilder.Output, encoded as UTF-8 and sent
            // in one call. Output runs a second time only for the log line.
            LobbyCommandBuilder commandBuilder = new LobbyCommandBuilder();

            byte[] sendData = Encoding.UTF8.GetBytes(commandBuilder.Output(command));
            LogWriter.Instance.Out("Server Send:[" + commandBuilder.Output(command) + "]", LogWriter.LogLevel.levelMore);
            sendto.Send(sendData, sendData.Length);
        }

        /// <summary>
        /// エラーコードを送る
        /// </summary>
        private void SendError(TcpEndPoint sendto, string name)
        {
            // If the signature matches neither localized value, lang stays null. The resource key
            // is "Lobby_" plus the code, for example "Lobby_RoomFound".
            System.Globalization.CultureInfo lang = null;

            if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _en)))
            {
                lang = _en;
            }
            else if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta", _jp)))
            {
                lang = _jp;
            }

            SendToMember(sendto, new LobbyCommandError() { Message = ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_" + name, lang) });
        }
        #endregion


        #region User manager.
        /// <summary>
        /// ユーザを作る
        /// </summary>
        private bool CreateUser(string appName, string user, string password, string link)
        {
            // Needs exactly one app with this name, ignoring case. User records are guarded by
            // locking the app object, which does not serialize with the lock(this) sections. An
            // existing key makes this return false without overwriting anything.
            var thisApps = _apps.Where(x => x.Name.Equals(appName, StringComparison.OrdinalIgnoreCase));

            if (thisApps.Count() != 1)
            {
                return false;
            }

            LobbyApp app = thisApps.First();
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

        /// <summary>
        /// ユーザを削除する
        /// </summary>
        private bool DeleteUser(string appname, string user)
        {
            // Returns false when the app name matches zero or several apps, and true otherwise.
            var thisApps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));

            if (thisApps.Count() != 1)
            {
                return false;
            }

            LobbyApp app = thisApps.First();

            return true;
        }

        /// <summary>
        /// ユーザを取得する
        /// </summary>
        private User getUser(string appname, string user, string password)
        {
            // Returns null when the app name does not match exactly one app, or when a registered
            // user's password differs. The comparison is ordinal, case-sensitive string equality.
            var thisApps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));

            if (thisApps.Count() != 1)
            {
                return null;
            }

            LobbyApp app = thisApps.First();
            // A registered name joins only with its password; any other name joins as it is.
            lock (app)
            {
                if (app.Users.TryGetValue(user, out User registered))
                {
                    return registered.Password == password ? registered : null;
                }
            }

            return new User() { Name = user };
        }

        /// <summary>
        /// ユーザを更新する
        /// </summary>
        private bool ChangeUser(string appname, string user, string password, string link)
        {
            // Updates the stored Link of a registered user and leaves unregistered names
            // untouched. It returns false only when the app name does not match exactly one app.
            var thisApps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));

            if (thisApps.Count() != 1)
            {
                return false;
            }

            LobbyApp app = thisApps.First();
            lock (app)
            {
                if (app.Users.TryGetValue(user, out User registered))
                {
                    registered.Link = link;
                }
            }

            return true;
        }

        #endregion

        #region App, room data manager.
        /// <summary>
        /// アプリのMember数が0のモノを削除する
        /// </summary>
        public void RemoveEmptyApps()
        {
            // Apps with no members are collected under the lock unless marked public, then removed
            // from the list. When called from the disconnect handler, the caller already holds
            // lock(this), so the removal also runs under it.
            List<LobbyApp> deleteApp = new List<LobbyApp>();
            lock (this)
            {
                foreach (LobbyApp app in _apps)
                {
                    if (app.Members.Count() == 0 && !app.PublicApp)
                    {
                        deleteApp.Add(app);
                    }
                }
            }
            foreach (LobbyApp app in deleteApp)
            {
                _apps.Remove(app);
            }
        }
        #endregion
    }
}
