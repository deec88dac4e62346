/*
 * Lobby client that talks to the server over TCP using a line-based text protocol. Init resolves
 * the server address, either taken directly or fetched over HTTP from LobbySelectURL, and builds
 * the table that maps each incoming message type to a handler. Join then opens the connection,
 * sends the meta string, optional app and user creation and the join request, and starts a
 * 60-second ping. Outgoing requests go through SendCommand. Incoming bytes are decoded in
 * ReceiveCommand, cut into commands by a LobbyCommandBuilder, passed to the matching On handler
 * that updates the inherited member and room lists, and then passed to any registered callbacks.
 * Login state becomes true only when the server sends connected, so the public request methods do
 * nothing until then.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// Each public request method follows one pattern: it returns early, or returns false, when not
    /// logged in, sends one command, and turns a SocketException into an IOException carrying the
    /// localized Lobby_ConnectError text after logging the original message.
    /// </summary>
    public class LobbyClientProxy : LobbyClient
    {
        /// <summary>
        /// Init reads this only when it is given an empty host; the GET response body must have the
        /// form host:port.
        /// </summary>
        public static String LobbySelectURL = "";
        private String _host = "";
        /// <summary>
        /// Sent as the Version field of every join request, as the string "300".
        /// </summary>
        private const int lobbyVersion = 300;
        private int _port;
        /// <summary>
        /// Set by OnJoinRoom and cleared by OnQuitRoom, in both cases only when the command names
        /// the local player; Host, Connect, GameStart, GameOver, Cancel and SendMessage read its
        /// Name.
        /// </summary>
        private LobbyRoom _currentRoom;
        /// <summary>
        /// Set by Join; most handlers compare it ignoring case to pick out the local player's own
        /// events, while OnSend compares it with a case-sensitive !=.
        /// </summary>
        private String _localName;
        /// <summary>
        /// True only after the server's connected message; Destroy and OnDisconnected reset it.
        /// </summary>
        private bool _login;
        /// <summary>
        /// Created by each Join and stopped in Destroy; a DispatcherTimer raises Tick on the
        /// dispatcher of the thread that created it.
        /// </summary>
        private DispatcherTimer _ping;
        private delegate bool OnReceive(LobbyCommand commands);
        /// <summary>
        /// Built by Init, so Init must run before any data arrives; a message type missing here is
        /// still parsed, but it is neither handled nor passed to callbacks.
        /// </summary>
        private Dictionary<String, OnReceive> _receiveTable;
        /// <summary>
        /// Set once the TCP connection exists and swapped to null under lock(this) by Destroy;
        /// SendCommand sends nothing while it is null.
        /// </summary>
        private TcpEndPoint _endpoint;
        /// <summary>
        /// Keeps partial lines and half-read commands between ReceiveCommand calls, so one instance
        /// must serve the whole connection.
        /// </summary>
        private LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
        /// <summary>
        /// Unlike Encoding.GetString, a Decoder holds back a UTF-8 sequence that is split across
        /// two reads and completes it on the next call.
        /// </summary>
        private Decoder _decoder = Encoding.UTF8.GetDecoder();
        /// <summary>
        /// Kept so that a later Join can remove the earlier callback before adding a new one, and
        /// so that ReceiveCommand can recognise it as one-shot.
        /// </summary>
        private CommandDelegate _createUserCallback;

        /// <summary>
        /// ログイン状態を取得
        /// </summary>
        /// <returns>ログイン状態</returns>
        public override bool IsLogin()
        {
            return _login;
        }


        /// <summary>
        /// エラー時に切断するかどうか
        /// </summary>
        public bool IsDisconnectOnError { get; set; }

        /// <summary>
        /// LOBBYに接続
        /// </summary>
        /// <param name="host">ホスト名</param>
        /// <param name="port">ポート番号</param>
        public override async Task Init(HTTP http, String host, int port)
        {
            // Set back to true on every Init, so a caller who wants errors tolerated after login
            // must turn it off again afterwards; the Destroy that follows drops any earlier
            // connection before the address is replaced.
            IsDisconnectOnError = true;

            //切断
            Destroy();

            // An empty host means the address is looked up over HTTP; for example, a body of
            // srv:5000 gives _host srv and _port 5000.
            if (host == "")
            {
                http.Init();
                bool res = await http.Execute(LobbySelectURL, "GET");
                // A failed request is logged and rethrown with the HTTP layer's message.
                if (!res)
                {
                    LogWriter.Instance.Out("Lobby.Init: " + http.Message);
                    throw new Exception(http.Message);
                }
                else
                {
                    String[] con = http.ResData.Split(':');
                    // A body with no colon cannot hold both a host and a port.
                    if (con.Count() < 2)
                    {
                        throw new System.FormatException();
                    }
                    // A body whose first field is error carries a server message, Japanese in the
                    // second field and English in the third; it is raised as a
                    // MultiMessageException instead of being used as an address.
                    if (con[0] == "error")
                    {
                        throw new com.garvilin.Common.Util.MultiMessageException() { MultiMessage = new System.Collections.Generic.Dictionary<string, string>() { { "ja-JP", con[1] }, { "us-EN", con[2] } } };
                    }
                    this._host = con[0];
                    // int.Parse throws FormatException when the port part is not a number.
                    this._port = int.Parse(con[1]);
                }
            }
            else
            {
                this._host = host;
                this._port = port;
            }

            // Keys are the strings returned by GetMessageType. Each handler returns false when the
            // connection should be closed, and ReceiveCommand acts on that.
            _receiveTable = new Dictionary<string, OnReceive>()
                {
                    {"connected",new OnReceive(OnConnected)},
                    {"disconnected",new OnReceive(OnDisconnected)},
                    {"error",new OnReceive( OnErrorHandle)},
                    {"system",new OnReceive( OnSystem)},
                    {"shutdown",new OnReceive( OnShutdown)},
                    {"join",new OnReceive( OnJoin)},
                    {"change",new OnReceive( OnChange)},
                    {"bye",new OnReceive( OnBye)},
                    {"send",new OnReceive(OnSend)},
                    {"host",new OnReceive(OnHost)},
                    {"connect",new OnReceive( OnConnect)},
                    {"gamestart",new OnReceive( OnGameStart)},
                    {"gameover",new OnReceive( OnGameOver)},
                    {"cancel",new OnReceive( OnCancel)},
                    {"createroom",new OnReceive( OnCreateRoom)},
                    {"destroyroom",new OnReceive( OnDestroyRoom)},
                    {"joinroom",new OnReceive( OnJoinRoom)},
                    {"quitroom",new OnReceive( OnQuitRoom)},
                    {"room",new OnReceive( OnRoom)},
                    {"member",new OnReceive( OnMember)},
                    {"createuser",new OnReceive( OnCreateUser)}
                };
        }

        /// <summary>
        /// LOBBYと切断
        /// </summary>
        public override void Destroy()
        {
            // Stopping the timer ends the periodic ping sends; a later Join replaces the timer.
            if (_ping != null)
            {
                _ping.Stop();
            }
            TcpEndPoint endpoint;
            // The endpoint is taken and cleared under the same lock that SendCommand holds, so a
            // send either finishes before teardown or sees null and does nothing; the endpoint
            // itself is destroyed outside the lock.
            lock (this)
            {
                endpoint = _endpoint;
                _endpoint = null;
            }
            if (endpoint != null)
            {
                endpoint.Destroy();
            }
            // Login state always ends false, even when no endpoint existed.
            _login = false;
        }

        /// <summary>
        /// Does nothing when already logged in. Otherwise it drops any old connection and starts a
        /// new one. Every protocol message is sent from the OnAddClient handler once the TCP
        /// connection exists, so this method returns before login completes.
        /// </summary>
        public override void Join(bool createapp, String appName, String globalRoom, String appVersion, bool createUser, String playerName, String playerPassword, Color color, String status, String info, String link, String clientaddress, bool canhost)
        {
            if (_login)
            {
                return;
            }
            Destroy();
            _localName = playerName;
            TcpClient client = null;
            client = new TcpClient("LobbyClient[" + _localName + "]");
            // Runs when the connection is up. The endpoint is stored before ReceiveCommand is
            // subscribed and before anything is sent, so both the replies and SendCommand find it.
            client.OnAddClient += (TcpEndPoint endpoint) =>
            {
                _endpoint = endpoint;

                _endpoint.OnReceive += ReceiveCommand;

                // The Lobby_Meta resource string goes out as raw UTF-8, without the type and count
                // framing used by the commands that follow.
                Byte[] buf = Encoding.UTF8.GetBytes(ResourceManager.Instance.GetString(null, "Lobby_Meta"));
                _endpoint.Send(buf, buf.Length);

                //アプリケーション作成
                if (createapp)
                {
                    // When requested, app creation is sent ahead of user creation and join on the
                    // same connection.
                    this.SendCommand(new LobbyCommandCreateApp() { App = appName, Room = globalRoom });
                }

                //ユーザー作成
                if (createUser)
                {
                    // Join is held back until the server answers createuser, so login uses the
                    // account that was just created. The callback is removed after its first
                    // createuser reply.
                    if (_createUserCallback != null && CallbackTable.ContainsKey("createuser"))
                    {
                        // Drops a callback left over from an earlier Join that never got its
                        // createuser reply, so one reply sends only one join request.
                        CallbackTable["createuser"].Remove(_createUserCallback);
                    }
                    // The callback ignores the reply's content and always returns true, so any
                    // createuser reply triggers the join.
                    _createUserCallback = (command) =>
                    {
                        SendCommand(new LobbyCommandJoin()
                        {
                            Version = lobbyVersion.ToString(),
                            AppVersion = appVersion,
                            AppName = appName,
                            MemberName = playerName,
                            Password = playerPassword,
                            Color = color,
                            Status = status,
                            Info = info,
                            Address = clientaddress,
                            CanHost = canhost
                        });
                        return true;
                    };
                    AddCallback("createuser", _createUserCallback);
                    // Sent after the callback is registered, so the reply cannot arrive before the
                    // callback exists.
                    SendCommand(new LobbyCommandCreateUser() { App = appName, Name = playerName, Password = playerPassword, Link = link });
                }
                else
                {
                    // Without user creation, the join request is sent at once with the same
                    // fields.
                    SendCommand(new LobbyCommandJoin()
                    {
                        Version = lobbyVersion.ToString(),
                        AppVersion = appVersion,
                        AppName = appName,
                        MemberName = playerName,
                        Password = playerPassword,
                        Color = color,
                        Status = status,
                        Info = info,
                        Address = clientaddress,
                        CanHost = canhost
                    });
                }
            };
            // A connection error first resets all lobby state through OnDisconnected and only then
            // forwards the message to OnError subscribers.
            client.OnError += (String message) =>
            {
                OnDisconnected(new LobbyCommandDisconnected());
                if (OnError != null)
                {
                    OnError(message);
                }
            };
            // The ping timer is set up after Connect is called; a tick that fires while no
            // endpoint is set is dropped by SendCommand.
            client.Connect(_host, _port);
            //ping
            _ping = new DispatcherTimer(DispatcherPriority.Normal)
            {
                Interval = new TimeSpan(0, 0, 60)
            };
            // Every 60 seconds, a LobbyCommandPing is sent while the timer runs.
            _ping.Tick += (object sender, EventArgs e) =>
            {
                SendCommand(new LobbyCommandPing());
            };
            _ping.Start();
        }

        /// <summary>
        /// Sends bye for the local player only; the local lists change only when the server's bye
        /// message reaches OnBye.
        /// </summary>
        public override void Bye()
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandBye() { MemberName = _localName });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.Bye: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        /// <summary>
        /// Returns false without sending when not logged in, when the name is empty, or when it
        /// equals the current room name ignoring case. True means the request was handed to
        /// SendCommand; the room itself appears only when a createroom message reaches
        /// OnCreateRoom.
        /// </summary>
        public override bool CreateRoom(String roomName, String password, String message)
        {
            if (!_login)
            {
                return false;
            }

            try
            {
                if (roomName == "")
                {
                    return false;
                }
                if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                this.SendCommand(new LobbyCommandCreateRoom() { Room = roomName, Password = password, Message = message });

                return true;
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.CreateRoom: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        /// <summary>
        /// Same rules as CreateRoom without the empty-name check; _currentRoom changes only when
        /// the server's joinroom for the local player reaches OnJoinRoom.
        /// </summary>
        public override bool JoinRoom(String roomName, String password)
        {
            if (!_login)
            {
                return false;
            }
            try
            {
                if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                this.SendCommand(new LobbyCommandJoinRoom() { Room = roomName, Password = password });
                return true;
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.JoinRoom: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }

        }

        /// <summary>
        /// Sends the given room name as is; it need not be the current room.
        /// </summary>
        public override void QuitRoom(String roomName)
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandQuitRoom() { Room = roomName });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.QuitRoom: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        /// <summary>
        /// Sends both the old and the new name; the local member list is updated only by OnChange
        /// when the server sends change.
        /// </summary>
        public override void Change(String appVersion, String oldPlayerName, String newPlayerName, String playerPassword, Color color, String status, String info, String link)
        {
            if (!_login)
            {
                return;
            }

            try
            {
                this.SendCommand(new LobbyCommandChange() { OldName = oldPlayerName, NewName = newPlayerName, Password = playerPassword, Color = color, Status = status, Info = info, Link = link, AppVersion = appVersion });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.Change: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        /// <summary>
        /// Asks the server to make the local player host of the current room; OnHost marks the
        /// member when the reply arrives.
        /// </summary>
        public override void Host()
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandHost() { Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.Host: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        /// <summary>
        /// playerName is the member to connect to, sent as the Host field together with the current
        /// room.
        /// </summary>
        public override void Connect(String playerName)
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandConnect() { Host = playerName, Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.Connect: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }

        }

        /// <summary>
        /// GameStart, GameOver and Cancel each send only the current room name; the server's reply
        /// names the member, and the matching handler updates that member.
        /// </summary>
        public override void GameStart()
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandGameStart() { Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.GameStart: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }

        }

        public override void GameOver()
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandGameOver() { Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.GameOver: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }
        }

        public override void Cancel()
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandCancel() { Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.Cancel: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }

        }

        /// <summary>
        /// Chat text goes to the current room; when the server echoes the local player's own line,
        /// OnSend does not add it again.
        /// </summary>
        public override void SendMessage(String message)
        {
            if (!_login)
            {
                return;
            }
            try
            {
                this.SendCommand(new LobbyCommandSend() { Message = message, Room = _currentRoom.Name });
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("Lobby.GameStart: " + e.Message);
                throw new IOException(ResourceManager.Instance.GetString(null, "Lobby_ConnectError"));
            }

        }

        /// <summary>
        /// Login is marked complete only here, and this is what enables every public request
        /// method.
        /// </summary>
        private bool OnConnected(LobbyCommand command)
        {
            _login = true;
            return true;
        }

        /// <summary>
        /// Full reset: the endpoint and timer through Destroy, the member list of every room, then
        /// the room and member lists, the local name and the current room.
        /// </summary>
        private bool OnDisconnected(LobbyCommand command)
        {
            this.Destroy();
            foreach (LobbyRoom room in this.GetRooms())
            {
                room.ClearMember();
            }
            this.ClearRoom();
            this.ClearMember();
            _localName = null;
            _currentRoom = null;

            _login = false;

            // Returning false tells ReceiveCommand to destroy, as well, the endpoint it read from.
            return false;
        }

        private bool OnErrorHandle(LobbyCommand command)
        {
            //ログインが完了している状態なら、切断しない
            if (this.IsLogin() && !IsDisconnectOnError)
            {
                return true;
            }
            // Error発生時はLogoutして終了
            this.OnDisconnected(new LobbyCommandDisconnected());
            // After the reset, the false return also makes ReceiveCommand close the endpoint.
            return false;

        }

        private bool OnSystem(LobbyCommand command)
        {
            LobbyCommandSystem com = command as LobbyCommandSystem;
            // Server system text is added to the message list as a System entry with no sender
            // prefix.
            this.AddMessage(new LobbyMessage() { Type = LobbyMessage.MessageType.System, Message = com.Message });
            return true;
        }


        private bool OnShutdown(LobbyCommand command)
        {
            // Accepted with no change to state, and the connection stays open.
            return true;
        }

        private bool OnJoin(LobbyCommand command)
        {
            LobbyCommandJoin com = command as LobbyCommandJoin;
            // Every joining member starts with the host, connection and start flags off; its other
            // fields come straight from the command.
            LobbyMember user = new LobbyMember()
            {
                Name = com.MemberName,
                Host = false,
                Connect = false,
                ConnectTo = null,
                Start = false,
                Color = com.Color,
                Status = com.Status,
                Info = com.Info,
                Link = com.Link,
                Address = com.Address,
                AppVersion = com.AppVersion,
                CanHost = com.CanHost
            };
            // A case-insensitive match against the name given to Join decides which entry is the
            // local player.
            if (com.MemberName.Equals(_localName, StringComparison.OrdinalIgnoreCase))
            {
                this.LocalMember = user;
                user.Local = true;
            }
            this.AddMember(user);
            LogWriter.Instance.Out("Client OnJoin:Name:" + com.MemberName + " CanHost:" + com.CanHost.ToString(), LogWriter.LogLevel.Debug);
            return true;
        }

        private bool OnChange(LobbyCommand command)
        {
            LobbyCommandChange com = command as LobbyCommandChange;
            // Fields are overwritten on the found object. Then the entry found again by the old
            // name, if any, is removed before the updated object is added.
            LobbyMember user = GetMember(com.OldName);
            if (user != null)
            {
                user.Name = com.NewName;
                user.Color = com.Color;
                user.Status = com.Status;
                user.Info = com.Info;
                user.Link = com.Link;
                user.AppVersion = com.AppVersion;

                LobbyMember checkuser = GetMember(com.OldName);
                if (checkuser != null)
                {
                    this.RemoveMember(checkuser);
                }
                this.AddMember(user);
            }
            return true;
        }

        private bool OnBye(LobbyCommand command)
        {
            LobbyCommandBye com = command as LobbyCommandBye;
            LobbyMember user = this.GetMember(com.MemberName);
            if (user != null)
            {
                //該当ユーザーのいるルームを全て削除
                foreach (LobbyRoom room in this.GetRooms())
                {
                    // A room loses the user only when exactly one of its members has that name,
                    // compared ignoring case.
                    if (room.Members
                        .Where(x => x.Name.Equals(user.Name, StringComparison.OrdinalIgnoreCase))
                        .Count() == 1)
                    {
                        room.RemoveMember(user);
                    }
                }
                //メンバー削除
                this.RemoveMember(user);
            }
            // LocalMember is cleared for the local name even when no member entry was found.
            if (com.MemberName.Equals(_localName, StringComparison.OrdinalIgnoreCase))
            {
                LocalMember = null;
            }
            return true;
        }

        private bool OnSend(LobbyCommand command)
        {
            LobbyCommandSend com = command as LobbyCommandSend;
            // The comparison is ordinal and case-sensitive, so only a line from a sender whose
            // name exactly matches the local name is skipped; other lines are stored as "[sender]
            // text".
            if (com.MemberName != _localName)
            {
                this.AddMessage(new LobbyMessage() { Type = LobbyMessage.MessageType.Chat, Message = "[" + com.MemberName + "] " + com.Message });
            }
            return true;
        }

        private bool OnHost(LobbyCommand command)
        {
            LobbyCommandHost com = command as LobbyCommandHost;

            LobbyMember user = this.GetMember(com.MemberName);
            if (user != null)
            {
                // The host always gets Order 1.
                user.Host = true;
                user.Order = 1;
            }
            return true;
        }

        private bool OnConnect(LobbyCommand command)
        {
            LobbyCommandConnect com = command as LobbyCommandConnect;

            // MemberFrom is the member that connects and MemberTo is the member it connects to;
            // nothing changes unless both are known.
            LobbyMember msg_user = this.GetMember(com.MemberFrom);

            LobbyMember ret_user = this.GetMember(com.MemberTo);

            if (msg_user != null
                && ret_user != null)
            {
                msg_user.Connect = true;
                msg_user.ConnectTo = ret_user;
                // The connecting member's order is taken from the command.
                msg_user.Order = com.Order;
            }
            return true;
        }

        private bool OnGameStart(LobbyCommand command)
        {
            LobbyCommandGameStart com = command as LobbyCommandGameStart;

            // This handler and the two after it ignore member names they do not know.
            LobbyMember user = this.GetMember(com.MemberName);
            if (user != null)
            {
                user.GameStart();
            }
            return true;
        }

        private bool OnGameOver(LobbyCommand command)
        {
            LobbyCommandGameOver com = command as LobbyCommandGameOver;

            LobbyMember user = this.GetMember(com.MemberName);
            if (user != null)
            {
                user.GameOver();
            }
            return true;
        }

        private bool OnCancel(LobbyCommand command)
        {
            LobbyCommandCancel com = command as LobbyCommandCancel;

            LobbyMember user = this.GetMember(com.MemberName);
            if (user != null)
            {
                user.Cancel();
            }
            return true;
        }

        private bool OnCreateRoom(LobbyCommand command)
        {
            LobbyCommandCreateRoom com = command as LobbyCommandCreateRoom;

            // A room is password protected only when the command's Password field is exactly ON;
            // any other value, including empty, means open.
            this.AddRoom(new LobbyRoom()
            {
                Name = com.Room,
                IsPassword = com.Password == "ON"
            });


            return true;
        }

        private bool OnDestroyRoom(LobbyCommand command)
        {
            LobbyCommandDestroyRoom com = command as LobbyCommandDestroyRoom;

            LobbyRoom room = this.GetRoom(com.Room);
            if (room != null)
            {
                this.RemoveRoom(room);
            }
            return true;
        }

        private bool OnJoinRoom(LobbyCommand command)
        {
            LobbyCommandJoinRoom com = command as LobbyCommandJoinRoom;

            LobbyRoom room = this.GetRoom(com.Room);
            if (room != null)
            {
                // _currentRoom follows only the local player, but every joining member is added to
                // the room's list.
                if (_localName.Equals(com.MemberName, StringComparison.OrdinalIgnoreCase))
                {
                    this._currentRoom = room;
                }
                room.AddMember(this.GetMember(com.MemberName));
            }
            return true;
        }

        private bool OnQuitRoom(LobbyCommand command)
        {
            LobbyCommandQuitRoom com = command as LobbyCommandQuitRoom;

            LobbyRoom room = this.GetRoom(com.Room);
            if (room != null)
            {
                if (_localName.Equals(com.MemberName, StringComparison.OrdinalIgnoreCase))
                {
                    // Quitting clears _currentRoom only for the local player.
                    this._currentRoom = null;
                }
                room.RemoveMember(this.GetMember(com.MemberName));
            }
            return true;
        }

        private bool OnCreateUser(LobbyCommand command)
        {
            // Makes no change to state; the join that follows user creation is sent by the
            // callback that ReceiveCommand runs after this handler.
            return true;
        }

        private bool OnRoom(LobbyCommand command)
        {
            LobbyCommandRoom com = command as LobbyCommandRoom;

            foreach (LobbyRoom room in com.Rooms)
            {
                // Rooms from a room list message are added as received.
                this.AddRoom(room);
            }

            return true;
        }

        private bool OnMember(LobbyCommand command)
        {
            LobbyCommandMember com = command as LobbyCommandMember;

            foreach (LobbyMember member in com.Members)
            {
                this.AddMember(member);
                // A member is placed into a room only when exactly one room in the inherited
                // _rooms list has its Room name, ignoring case; with zero or several matches it
                // stays only in the lobby list.
                if (member.Room != null)
                {
                    var token = _rooms.Where(x => x.Name.Equals(member.Room, StringComparison.OrdinalIgnoreCase));
                    if (token.Count() == 1)
                    {
                        token.First().AddMember(member);
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Frames one command as a type line, a line with the count of content lines, then each
        /// content line, all ending in \n, and sends the result as UTF-8. For example, a system
        /// command with Message hi becomes system\n1\nhi\n. The lock is held for the whole send so
        /// that two frames cannot interleave and Destroy cannot clear the endpoint midway.
        /// </summary>
        private void SendCommand(LobbyCommand command)
        {
            lock (this)
            {
                if (_endpoint == null)
                {
                    return;
                }
                StringBuilder builder = new StringBuilder();
                List<String> contents = command.ToCommands();
                LogWriter.Instance.Out("Client Send:[" + command.GetMessageType() + "]", LogWriter.LogLevel.Finest);
                builder.Append(command.GetMessageType() + "\n");
                LogWriter.Instance.Out("Client Send:[" + contents.Count.ToString() + "]", LogWriter.LogLevel.Finest);
                builder.Append(contents.Count.ToString() + "\n");
                foreach (String line in contents)
                {
                    LogWriter.Instance.Out("Client Send:[" + line + "]", LogWriter.LogLevel.Finest);
                    builder.Append(line + "\n");
                }
                Byte[] buf = Encoding.UTF8.GetBytes(builder.ToString());
                _endpoint.Send(buf, buf.Length);
            }
        }
        /// <summary>
        /// Called by the endpoint for each received chunk. A chunk can end in the middle of a
        /// character or a command, and both the decoder and commandBuffer carry the rest into the
        /// next call. For each completed command, the handler runs first, then the callbacks
        /// registered for that type, and a false result from the handler destroys the endpoint.
        /// </summary>
        private void ReceiveCommand(TcpEndPoint endpoint, Byte[] buffer, int len)
        {
            // The array is sized with GetCharCount before decoding; GetChars holds back any
            // trailing incomplete UTF-8 sequence for the next chunk.
            char[] chars = new char[_decoder.GetCharCount(buffer, 0, len)];
            String text = new String(chars, 0, _decoder.GetChars(buffer, 0, len, chars, 0));
            LogWriter.Instance.Out("Client Received: " + text, LogWriter.LogLevel.Finest);
            foreach (LobbyCommand command in commandBuffer.Input(text))
            {
                LogWriter.Instance.Out("Client Received: " + command.GetMessageType(), LogWriter.LogLevel.Finest);
                if (this._receiveTable.ContainsKey(command.GetMessageType()))
                {
                    OnReceive receiveProc = this._receiveTable[command.GetMessageType()];
                    if (receiveProc != null)
                    {
                        // The handler's result is kept until after the callbacks, so callbacks
                        // still run for a command that will close the connection.
                        bool result = receiveProc(command);

                        //Callbackを呼び出す。
                        if (CallbackTable.ContainsKey(command.GetMessageType()))
                        {
                            // Removals are collected and applied after the loop because a List
                            // cannot be changed while foreach is enumerating it.
                            List<CommandDelegate> removeList = new List<CommandDelegate>();
                            foreach (CommandDelegate callback in CallbackTable[command.GetMessageType()])
                            {
                                callback(command);
                                if (callback == _createUserCallback)
                                {
                                    removeList.Add(callback);
                                }
                            }
                            // Only the one-shot createuser callback is removed.
                            this.CallbackTable[command.GetMessageType()].RemoveAll(x => removeList.Contains(x));
                        }

                        // False comes from OnDisconnected, and from OnErrorHandle when it
                        // disconnects.
                        if (!result)
                        {
                            endpoint.Destroy();
                        }
                    }
                }
            }
        }

    }
}
