/*
 * Connects to a lobby server over TCP, sends requests as line-framed UTF-8 text and applies the
 * server's commands to the room and member lists held by the base class. Init must run first: it
 * resolves host and port, from an HTTP lookup when host is empty, and builds the dispatch table.
 * Join then opens the socket, sends the meta string and the create-app, create-user or join
 * commands once connected, and starts a ping timer. Incoming bytes pass through ReceiveCommand,
 * which decodes them, feeds a LobbyCommandBuilder and hands each complete command to its handler
 * and then to any callbacks in CallbackTable. Public requests do nothing until the server's
 * "connected" command sets _login.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.IO;

using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using System.Threading;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
	public class LobbyClientProxy : LobbyClient
	{
		/// <summary>
		/// Init GETs this URL when no host is given and expects a colon-separated reply in the
		/// body.
		/// </summary>
		static public string LobbySelectURL
		{
			get { return Hosts.ServerURL + "cgi-bin/lobby_location.cgi"; }
		}

		/// <summary>
		/// Handler type stored in _receiveTable; each handler casts the parsed command to its own
		/// concrete type.
		/// </summary>
		private delegate void OnReceive(LobbyCommand commands);


		/// <summary>
		/// Written as text into the Version field of every LobbyCommandJoin that Join sends.
		/// </summary>
		private const int lobbyVersion = 300;

		private int _port;
		/// <summary>
		/// Set by OnJoinRoom and cleared by OnQuitRoom only when the named member is the local one;
		/// Host, Connect, GameStart, GameOver, Cancel and SendMessage read its Name.
		/// </summary>
		private LobbyRoom _currentRoom;
		/// <summary>
		/// Player name from Join, compared with incoming member names to pick out the local member;
		/// reset to null on disconnect.
		/// </summary>
		private string _localName = null;
		/// <summary>
		/// Set only when the server's "connected" command arrives and cleared on disconnect; each
		/// public request returns early while it is false.
		/// </summary>
		private bool _login;
		private Timer _ping = null;

		/// <summary>
		/// Maps a message type to its handler; built in Init, so ReceiveCommand needs Init to have
		/// run before any data arrives.
		/// </summary>
		private Dictionary<string, OnReceive> _receiveTable;

		/// <summary>
		/// Set when the TCP client reports the connection; SendCommand silently drops commands
		/// while it is null.
		/// </summary>
		private TcpEndPoint _endpoint = null;
		/// <summary>
		/// First room the local member joined; OnErrorHandle rejoins it when an error arrives and
		/// the local member has no room.
		/// </summary>
		private string _defaultRoom = null;
		private TcpClient _client;
		private string _host = "";
		/// <summary>
		/// Keeps partial messages between ReceiveCommand calls, so one builder serves the whole
		/// connection.
		/// </summary>
		private LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
		private Decoder receiveDecoder = Encoding.UTF8.GetDecoder();

		public override bool IsLogin()
		{
			return _login;
		}
		public override async Task Init(HTTP http, string host, int port)
		{
			// Destroy runs first so a repeated Init drops an earlier ping timer and socket before
			// new settings are taken.
			Destroy();
			if (host == "")
			{
				http.Init();
				if (!await http.Execute(LobbySelectURL, "GET") || http.Code != (int)System.Net.HttpStatusCode.OK)
				{
					LogWriter.Instance.Out("Lobby.Init: " + http.Message, LogWriter.LogLevel.Error);
					throw new Exception(http.Message);
				}

				// The reply is split on ':'; for example "lobbyhost:5000" gives _host "lobbyhost"
				// and _port 5000.
				string[] toks = http.ResData.Split(':');
				if (toks.Count() < 2)
				{
					throw new FormatException(ResourceManager.Instance.GetString("ErrorConnect"));
				}
				// An error reply carries two texts: toks[1] is thrown when the resource language
				// is Japanese, toks[2] otherwise.
				if (toks[0] == "error")
				{
					if (ResourceManager.Instance.Language?.TwoLetterISOLanguageName == "ja")
					{
						throw new Exception(toks[1]);
					}
					else
					{
						throw new Exception(toks[2]);
					}
				}
				_host = toks[0];
				// int.Parse throws FormatException if the second field is not a number.
				_port = int.Parse(toks[1]);
			}
			else
			{
				_host = host;
				_port = port;
			}

			_receiveTable = new Dictionary<string, OnReceive>
			{
				{"connected", new OnReceive(OnConnected)},
				{"disconnected", new OnReceive(OnDisconnected)},
				{"error", new OnReceive(OnErrorHandle)},
				{"system", new OnReceive(OnSystem)},
				{"shutdown", new OnReceive(OnShutdown)},
				{"join", new OnReceive(OnJoin)},
				{"change", new OnReceive(OnChange)},
				{"bye", new OnReceive(OnBye)},
				{"send", new OnReceive(OnSend)},
				{"host", new OnReceive(OnHost)},
				{"connect", new OnReceive(OnConnect)},
				{"gamestart", new OnReceive(OnGameStart)},
				{"gameover", new OnReceive(OnGameOver)},
				{"cancel", new OnReceive(OnCancel)},
				{"createroom", new OnReceive(OnCreateRoom)},
				{"destroyroom", new OnReceive(OnDestroyRoom)},
				{"joinroom", new OnReceive(OnJoinRoom)},
				{"quitroom", new OnReceive(OnQuitRoom)},
				{"room", new OnReceive(OnRoom)},
				{"member", new OnReceive(OnMember)},
				{"createuser", new OnReceive(OnCreateUser)},
			};
		}

		/// <summary>
		/// Each resource is null-checked and then nulled, so a second call does nothing; _endpoint
		/// and _login are not touched here.
		/// </summary>
		public override void Destroy()
		{
			if (_ping != null)
			{
				_ping.Dispose();
				_ping = null;
			}
			if (_client != null)
			{
				_client.Disconnect();
				_client = null;
			}
		}
		/// <summary>
		/// Login is asynchronous: Join only starts the connection, the commands go out from
		/// OnAddClient once the socket is up, and _login becomes true only when "connected"
		/// arrives.
		/// </summary>
		public override void Join(bool createapp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string platform, string clientaddress,bool canhost,string ID,string server)
		{
			if (_login) return;

			_localName = playerName;

			// The label given to the TCP client includes the player name.
			_client = new TcpClient("LobbyClient["+_localName+"]");
			_client.OnAddClient += delegate(TcpEndPoint endpoint)
			{
				_endpoint = endpoint;
				_endpoint.OnReceive += ReceiveCommand;

				// 接続文字列を送出
				byte[] metaData = Encoding.UTF8.GetBytes(ResourceManager.Instance.GetString("Lobby_Meta"));
				_endpoint.Send(metaData, metaData.Length);

				// アプリ生成
				if (createapp)
				{
					LobbyCommandCreateApp cmd = new LobbyCommandCreateApp();
					cmd.App = appName;
					cmd.Room = globalRoom;
					SendCommand(cmd);
				}
				// With createUser set, the join is deferred into a callback on the "createuser"
				// reply, so the account request reaches the server before the join.
				if (createUser)
				{			
					// ユーザー生成
					AddCallback("createuser", (LobbyCommand command) =>
					{						
						LobbyCommandJoin command2 = new LobbyCommandJoin();
						command2.Version = lobbyVersion.ToString();
						command2.AppVersion = appVersion;
						command2.AppName = appName;
						command2.MemberName = playerName;
						command2.Password = playerPassword;
						command2.Color = color;
						command2.Status = status;
						command2.Info = info;
						command2.Platform = platform;
						command2.Address = clientaddress;
						command2.CanHost = canhost;
						command2.ID = ID;
						command2.Server = server;
						SendCommand(command2);
					});
					LobbyCommandCreateUser createCommand=new LobbyCommandCreateUser();
					createCommand.App = appName;
					createCommand.Name = playerName;
					createCommand.Password = playerPassword;
					createCommand.Link = "";
					SendCommand(createCommand);
				}
				else
				{
					LobbyCommandJoin joinCommand = new LobbyCommandJoin();
					joinCommand.Version = lobbyVersion.ToString();
					joinCommand.AppVersion = appVersion;
					joinCommand.AppName = appName;
					joinCommand.MemberName = playerName;
					joinCommand.Password = playerPassword;
					joinCommand.Color = color;
					joinCommand.Status = status;
					joinCommand.Info = info;
					joinCommand.Platform = platform;
					joinCommand.Address = clientaddress;
					joinCommand.CanHost = canhost;
					joinCommand.ID = ID;
					joinCommand.Server = server;
					SendCommand(joinCommand);
				}
				return true;
			};
			// A socket error is handled like a server "disconnected": rooms and members are
			// cleared first, then OnError is raised if it has subscribers.
			_client.OnError += delegate(TcpEndPoint.ErrorCode error)
			{
				OnDisconnected(new LobbyCommandDisconnected());
				if (OnError!=null)
				{
					OnError(error);
				}
			};
			_client.Connect(_host, _port);

			// The timer sends a ping every 60000 ms, the first one 60 s after Join, from a
			// thread-pool thread; the lock in SendCommand keeps its writes apart from the
			// caller's.
			_ping = new Timer(delegate(object sender)
			{
				SendCommand(new LobbyCommandPing());
			}, null, 60000, 60000);

		}
		/// <summary>
		/// Only sends the request; local state changes in OnBye when a bye naming this member comes
		/// back.
		/// </summary>
		public override void Bye()
		{
			if (!_login) return;
			try
			{
				LobbyCommandBye command = new LobbyCommandBye();
				command.MemberName = _localName;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Bye: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// Returns false when not logged in, when the name is empty or when it matches the current
		/// room ignoring case ("Lobby" vs "lobby"); true means the request went to SendCommand, and
		/// the room itself appears only when a createroom command arrives.
		/// </summary>
		public override bool CreateRoom(string roomName, string password, string message)
		{
			if (!_login) return false;
			try
			{
				if (roomName == "") return false;
				if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase)) return false;

				LobbyCommandCreateRoom command = new LobbyCommandCreateRoom();
				command.Room = roomName;
				command.Password = password;
				command.Message = message;
				SendCommand(command);
				return true;
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.CreateRoom: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// Same current-room check as CreateRoom but without the empty-name check; the room is
		/// entered only when joinroom comes back.
		/// </summary>
		public override bool JoinRoom(string roomName, string password)
		{
			if (!_login) return false;
			try
			{
				if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase)) return false;

				LobbyCommandJoinRoom command = new LobbyCommandJoinRoom();
				command.Room = roomName;
				command.Password = password;
				SendCommand(command);
				return true;
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.JoinRoom: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void QuitRoom(string roomName)
		{
			if (!_login) return;
			try
			{
				LobbyCommandQuitRoom command = new LobbyCommandQuitRoom();
				command.Room = roomName;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.QuitRoom: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// The member list is updated only when the server's "change" command reaches OnChange.
		/// </summary>
		public override void Change(string appVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link)
		{
			if (!_login) return;
			try
			{
				LobbyCommandChange command = new LobbyCommandChange();
				command.OldName = oldPlayerName;
				command.NewName = newPlayerName;
				command.Password = playerPassword;
				command.Color = color;
				command.Status = status;
				command.Info = info;
				command.Link = link;
				command.AppVersion = appVersion;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Change: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// Expects _currentRoom to be set, as do Connect, GameStart, GameOver, Cancel and
		/// SendMessage.
		/// </summary>
		public override void Host(bool gallery)
		{
			if (!_login) return;
			try
			{
				LobbyCommandHost command = new LobbyCommandHost();
				command.Room = _currentRoom.Name;
				command.IsGallery = gallery;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Host: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void Connect(string playerName, bool gallery)
		{
			if (!_login) return;
			try
			{
				LobbyCommandConnect command = new LobbyCommandConnect();
				command.Host = playerName;
				command.Room = _currentRoom.Name;
				command.IsGallery = gallery;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Connect: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void GameStart()
		{
			if (!_login) return;
			try
			{
				LobbyCommandGameStart command = new LobbyCommandGameStart();
				command.Room = _currentRoom.Name;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameStart: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void GameOver()
		{
			if (!_login) return;
			try
			{
				LobbyCommandGameOver command = new LobbyCommandGameOver();
				command.Room = _currentRoom.Name;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameOver: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void Cancel()
		{
			if (!_login) return;
			try
			{
				LobbyCommandCancel command = new LobbyCommandCancel();
				command.Room = _currentRoom.Name;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Cancel: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		public override void SendMessage(string message)
		{
			if (!_login) return;
			try
			{
				// A line break inside the text would add a content line beyond the count that
				// SendCommand writes, so the platform newline sequence is removed.
				if (message.Contains(System.Environment.NewLine))
				{
					message = message.Replace(System.Environment.NewLine, "");
				}
				LobbyCommandSend command = new LobbyCommandSend();
				command.Message = message;
				command.Room = _currentRoom.Name;
				SendCommand(command);
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameStart: " + e.Message, LogWriter.LogLevel.Error);
				throw new IOException(ResourceManager.Instance.GetString("Lobby_ConnectError"));
			}
		}

		private void OnConnected(LobbyCommand command)
		{
			_login = true;
		}
		/// <summary>
		/// Members are cleared from every room before the room list and the lobby member list are
		/// emptied.
		/// </summary>
		private void OnDisconnected(LobbyCommand command)
		{
			Destroy();

			foreach (LobbyRoom room in GetRooms())
			{
				room.ClearMember();
			}
			ClearRoom();
			ClearMember();

			_localName = null;
			_login = false;
		}

		/// <summary>
		/// The error text is not used; if logged in and the local member has no room, the client
		/// rejoins _defaultRoom with an empty password.
		/// </summary>
		private void OnErrorHandle(LobbyCommand command)
		{
			if (IsLogin() && LocalMember.Room == null)
			{
				JoinRoom(_defaultRoom, "");
			}
		}
		private void OnSystem(LobbyCommand command)
		{
			var systemCommand = command as LobbyCommandSystem;
			AddMessage(new LobbyMessage()
			{
				Type = LobbyMessage.MessageType.System,
				Message = systemCommand.Message,
			});
		}
		private void OnShutdown(LobbyCommand command)
		{
		}
		/// <summary>
		/// Builds a fresh member with host, connect and start flags reset; it is marked local when
		/// its name matches _localName ignoring case.
		/// </summary>
		private void OnJoin(LobbyCommand command)
		{
			var joinCommand = command as LobbyCommandJoin;
			var member = new LobbyMember();
			member.Name = joinCommand.MemberName;
			member.Host = false;
			member.Connect = false;
			member.ConnectTo = null;
			member.Start = false;
			member.Color = joinCommand.Color;
			member.Status = joinCommand.Status;
			member.Info = joinCommand.Info;
			member.Platform = joinCommand.Platform;
			member.Address = joinCommand.Address;
			member.AppVersion = joinCommand.AppVersion;
			member.CanHost = joinCommand.CanHost;
			member.ID = joinCommand.ID;
			member.Server = joinCommand.Server;
			if (joinCommand.MemberName.Equals(_localName, StringComparison.OrdinalIgnoreCase)) //ローカルかどうか
			{
				LocalMember = member;
				member.Local = true;
			}
			AddMember(member);
			LogWriter.Instance.Out("Client OnJoin:Name:" + joinCommand.MemberName + " CanHost:" + joinCommand.CanHost.ToString(), LogWriter.LogLevel.Trace);
		}
		/// <summary>
		/// The member is found by its old name; an unknown name leaves everything unchanged.
		/// </summary>
		private void OnChange(LobbyCommand command)
		{
			var changeCommand = command as LobbyCommandChange;
			LobbyMember member = GetMember(changeCommand.OldName);
			if (member != null)
			{
				member.Name = changeCommand.NewName;
				member.Color = changeCommand.Color;
				member.Status = changeCommand.Status;
				member.Info = changeCommand.Info;
				member.Link = changeCommand.Link;
				member.AppVersion = changeCommand.AppVersion;

				// ロビーメンバーの再登録
				RemoveMember(member);
				AddMember(member);
			}
		}
		/// <summary>
		/// Removes the member from every room that holds exactly one member of that name, then from
		/// the lobby list; LocalMember is cleared on a name match even when the member was not
		/// found.
		/// </summary>
		private void OnBye(LobbyCommand command)
		{
			var byeCommand = command as LobbyCommandBye;
			var member = GetMember(byeCommand.MemberName);
			if (member != null)
			{
				foreach (LobbyRoom room in GetRooms())
				{
					var exist_member = room.Members.Where(x => x.Name.Equals(member.Name, StringComparison.OrdinalIgnoreCase));
					if (exist_member.Count() == 1)
					{
						room.RemoveMember(member);
					}
				}
				RemoveMember(member);
			}

			if (byeCommand.MemberName.Equals(_localName, StringComparison.OrdinalIgnoreCase))
			{
				LocalMember = null;
			}
		}
		private void OnSend(LobbyCommand command)
		{
			var sendCommand = command as LobbyCommandSend;
			// Own chat lines are skipped: the sender shows them itself (the lobby page by its "send"
			// callback, ChatView when it says one). This is a case-sensitive check, unlike the
			// other name checks.
			if (sendCommand.MemberName != _localName)
			{
				AddMessage(new LobbyMessage()
				{
					Type = LobbyMessage.MessageType.Chat,
					Message = "[" + sendCommand.MemberName + "] " + sendCommand.Message,
				});
			}
		}
		/// <summary>
		/// The host gets Order 1, while members who connect to it take their Order from the connect
		/// command.
		/// </summary>
		private void OnHost(LobbyCommand command)
		{
			var hostCommand = command as LobbyCommandHost;
			LobbyMember member = GetMember(hostCommand.MemberName);
			if (member != null)
			{
				member.Host = true;
				member.Order = 1;
				member.IsGallery = hostCommand.IsGallery;
			}
		}
		/// <summary>
		/// Ignored unless both the connecting member and its target are known.
		/// </summary>
		private void OnConnect(LobbyCommand command)
		{
			var connectCommand = command as LobbyCommandConnect;
			LobbyMember memberFrom = GetMember(connectCommand.MemberFrom);
			LobbyMember memberTo = GetMember(connectCommand.MemberTo);
			if (memberFrom != null && memberTo != null)
			{
				memberFrom.ConnectTo = memberTo;
				memberFrom.Order = connectCommand.Order;
				memberFrom.Connect = true;
				memberFrom.IsGallery = connectCommand.IsGallery;
			}
		}
		/// <summary>
		/// GameStart, GameOver and Cancel only look up the named member and call the matching
		/// LobbyMember method; unknown names are ignored.
		/// </summary>
		private void OnGameStart(LobbyCommand command)
		{
			var gamestartCommand = command as LobbyCommandGameStart;
			LobbyMember member = GetMember(gamestartCommand.MemberName);
			if (member != null)
			{
				member.GameStart();
			}
		}
		private void OnGameOver(LobbyCommand command)
		{
			var gameoverCommand = command as LobbyCommandGameOver;
			LobbyMember member = GetMember(gameoverCommand.MemberName);
			if (member != null)
			{
				member.GameOver();
			}
		}
		private void OnCancel(LobbyCommand command)
		{
			var cancelCommand = command as LobbyCommandCancel;
			LobbyMember member = GetMember(cancelCommand.MemberName);
			if (member != null)
			{
				member.Cancel();
			}
		}
		/// <summary>
		/// Only the password text "ON" marks the room as protected; any other value, including
		/// empty, means an open room.
		/// </summary>
		private void OnCreateRoom(LobbyCommand command)
		{
			var createRoomCommand = command as LobbyCommandCreateRoom;
			AddRoom(new LobbyRoom()
			{
				Name = createRoomCommand.Room,
				IsPassword = createRoomCommand.Password == "ON",
			});
		}
		private void OnDestroyRoom(LobbyCommand command)
		{
			var destroyRoomCommand = command as LobbyCommandDestroyRoom;
			LobbyRoom room = GetRoom(destroyRoomCommand.Room);
			if (room != null)
			{				
				RemoveRoom(room);
			}
		}
		/// <summary>
		/// When the joiner is local, the room becomes current and, if no default room is known yet,
		/// is remembered as _defaultRoom; later joins do not replace it.
		/// </summary>
		private void OnJoinRoom(LobbyCommand command)
		{
			var joinRoomCommand = command as LobbyCommandJoinRoom;
			LobbyRoom room = GetRoom(joinRoomCommand.Room);
			if (room != null)
			{
				LobbyMember member = GetMember(joinRoomCommand.MemberName);
				if (_localName.Equals(joinRoomCommand.MemberName, StringComparison.OrdinalIgnoreCase))
				{
					_currentRoom = room;
					room.IsCurrent = true;
					if (_defaultRoom == null)
						_defaultRoom = joinRoomCommand.Room;
				}
				room.AddMember(member);
				member.Room = joinRoomCommand.Room;
			}
		}
		/// <summary>
		/// The current room is cleared for the local member even when that member is not in the
		/// lobby list.
		/// </summary>
		private void OnQuitRoom(LobbyCommand command)
		{
			var quitRoomCommand = command as LobbyCommandQuitRoom;
			LobbyRoom room = GetRoom(quitRoomCommand.Room);
			if (room != null)
			{
				LobbyMember member = GetMember(quitRoomCommand.MemberName);
				if (_localName.Equals(quitRoomCommand.MemberName, StringComparison.OrdinalIgnoreCase))
				{
					_currentRoom = null;
					room.IsCurrent = false;
				}
				if (member != null)
				{
					room.RemoveMember(member);
					member.Room = null;
				}
			}
		}
		private void OnCreateUser(LobbyCommand command)
		{
		}
		/// <summary>
		/// Adds each room from the server's room list as it stands, without a duplicate check here.
		/// </summary>
		private void OnRoom(LobbyCommand command)
		{
			LobbyCommandRoom useCommand = command as LobbyCommandRoom;
			foreach (var room in useCommand.Rooms)
			{
				AddRoom(room);
			}
		}
		/// <summary>
		/// Each member is also placed in its room when exactly one room in _rooms matches its Room
		/// name ignoring case; no match or several matches leave it only in the lobby list.
		/// </summary>
		private void OnMember(LobbyCommand command)
		{
			LobbyCommandMember memberCommand = command as LobbyCommandMember;
			foreach (var member in memberCommand.Members)
			{
				AddMember(member);
				if (member.Room != null)
				{
					var find_room = _rooms.Where(x => x.Name.Equals(member.Room, StringComparison.OrdinalIgnoreCase));
					if (find_room.Count() == 1)
					{
						find_room.First().AddMember(member);
					}
				}
			}
		}

		/// <summary>
		/// Frames a command as its type line, a count line and one line per item, each ending in
		/// '\n', then sends it as UTF-8; a system message "hi" becomes "system\n1\nhi\n".
		/// </summary>
		private void SendCommand(LobbyCommand command)
		{
			lock (this)
			{
				if (_endpoint == null) return;

				List<string> commands = command.ToCommands();

				StringBuilder builder = new StringBuilder();
				LogWriter.Instance.Out("Client Send:[" + command.GetMessageType() + "]", LogWriter.LogLevel.Verbose);
				builder.Append(command.GetMessageType() + "\n");
				LogWriter.Instance.Out("Client Send:[" + commands.Count.ToString() + "]", LogWriter.LogLevel.Verbose);
				builder.Append(commands.Count + "\n");

				foreach (string message in commands)
				{
					builder.Append(message + "\n");
				}

				byte[] sendMessageBytes = Encoding.UTF8.GetBytes(builder.ToString());
				_endpoint.Send(sendMessageBytes, sendMessageBytes.Length);
			}
		}
		/// <summary>
		/// One decoder serves the connection, so a multibyte UTF-8 character split across two
		/// reads is kept until the rest arrives.
		/// </summary>
		private void ReceiveCommand(TcpEndPoint endpoint, byte[] buffer, int len)
		{
			// Counting first sizes the array; GetChars then consumes the bytes, and its result
			// trims the string to the characters actually produced.
			char[] chars = new char[receiveDecoder.GetCharCount(buffer, 0, len)];
			string text = new string(chars, 0, receiveDecoder.GetChars(buffer, 0, len, chars, 0));
			LogWriter.Instance.Out("Client Received: " + text, LogWriter.LogLevel.Verbose);

			// Returns zero or more complete commands; text after the last newline stays in the
			// builder, and a bad count line throws FormatException out of this method.
			List<LobbyCommand> commands = commandBuffer.Input(text);

			foreach (LobbyCommand command in commands)
			{
				LogWriter.Instance.Out("Client Received: " + command.GetMessageType(), LogWriter.LogLevel.Verbose);
				// Types without a handler, such as "createapp" or "p", are skipped, and their
				// callbacks do not run either.
				if (_receiveTable.ContainsKey(command.GetMessageType()))
				{
					OnReceive onReceive = _receiveTable[command.GetMessageType()];
					if (onReceive != null)
					{
						onReceive(command);

						// Callbacks run after the handler, so they see the state it has just
						// updated.
						if (CallbackTable.ContainsKey(command.GetMessageType()))
						{
							List<CommandDelegate> removeList = new List<CommandDelegate>();
							foreach (CommandDelegate callback in CallbackTable[command.GetMessageType()])
							{
								callback(command);
							}
							CallbackTable[command.GetMessageType()].RemoveAll(x => removeList.Contains(x));
						}

						// 切断の場合は切断する
						if (command.GetMessageType() == "disconnected")
						{
							endpoint.Destroy();
						}
					}
				}
			}
		}
	}
}
