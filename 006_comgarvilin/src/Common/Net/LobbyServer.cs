/*
 * Runs a TCP lobby where clients join named apps, move between rooms inside them, chat, and pair
 * up as game hosts and guests. The first packet from each connection must start with a 4-byte
 * ASCII signature that matches the "Lobby_Meta" resource in English or Japanese. The rest of that
 * packet, and every later packet, goes through a per-connection command builder, and each parsed
 * command is dispatched by its message type through _receiveTable. Handlers change shared state,
 * mainly Members keyed by endpoint and the _apps list with its rooms and users, mostly under
 * lock(this). They then echo the command to the whole app (SendToApp), the sender's room
 * (SendToRoom) or the sender alone (SendToMember). Most handlers read Members[client].App or Name,
 * so they rely on a prior join having filled the member in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
	public class LobbyServer
	{
		/// <summary>
		/// Written into the join command echoed back to the app; OnJoin's minimum-version check
		/// uses its own literal 300.
		/// </summary>
		public static int LobbyVersion = 300;
		public static int LobbyPort = 56730;
		/// <summary>
		/// Caps a session at one host plus MaxPlayer - 1 guests. With 8, OnConnect refuses an
		/// eighth guest, and GetOrder hands out guest orders 2 to 8.
		/// </summary>
		public static int MaxPlayer = 8;

		private TcpServer _server = null;
		/// <summary>
		/// Keyed by the text LobbyCommand.GetMessageType() returns; types with no entry are skipped
		/// by the receive loop.
		/// </summary>
		private Dictionary<string, OnReceive> _receiveTable;
		/// <summary>
		/// Holds the list passed to the constructor, not a copy; createapp, destroyapp and
		/// RemoveEmptyApps add to it and remove from it.
		/// </summary>
		private List<LobbyApp> _apps = null;

		/// <summary>
		/// Both cultures resolve the same signature resource, so a client's signature picks the
		/// language of its error and welcome messages.
		/// </summary>
		private CultureInfo _en = new CultureInfo("en-US");
		private CultureInfo _jp = new CultureInfo("ja-JP");

		public delegate void ErrorCallback(string message);
        public ErrorCallback OnError;

		/// <summary>
		/// The receive loop ignores the returned value.
		/// </summary>
		private delegate bool OnReceive(TcpEndPoint client, LobbyCommand commands);

        /// <summary>
        /// One entry per accepted connection, created empty on accept and filled in by OnJoin;
        /// removed on bad signature or disconnect.
        /// </summary>
        Dictionary<TcpEndPoint, LobbyMember> Members { get; set; }
		public LobbyServer(List<LobbyApp> apps)
		{
			Members = new Dictionary<TcpEndPoint, LobbyMember>();

			_apps = apps;
			// Gives each app a reference back to this lobby.
			foreach (LobbyApp app in _apps)
				app.Lobby = this;

			_receiveTable = new Dictionary<string, OnReceive>()
			{
				{"join", new OnReceive(OnJoin)},
				{"change", new OnReceive(OnChange)},
				{"bye", new OnReceive(OnBye)},
				{"send", new OnReceive(OnSend)},
				{"host", new OnReceive(OnHost)},
				{"connect", new OnReceive(OnConnect)},
				{"cancel", new OnReceive(OnCancel)},
				{"createuser", new OnReceive(OnCreateUser)},
				{"deleteuser", new OnReceive(OnDeleteUser)},
				{"gamestart", new OnReceive(OnGameStart)},
				{"gameover", new OnReceive(OnGameOver)},
				{"createroom", new OnReceive(OnCreateRoom)},
				{"destroyroom", new OnReceive(OnDestroyRoom)},
				{"joinroom", new OnReceive(OnJoinRoom)},
				{"quitroom", new OnReceive(OnQuitRoom)},
				{"createapp", new OnReceive(OnCreateApp)},
				{"destroyapp", new OnReceive(OnDestroyApp)},
				{"p", new OnReceive(OnPing)}
            };
		}

		public void Start()
		{
			// Calling Start again while a server exists does nothing; Shutdown clears _server so
			// Start can run again.
			if (_server != null)
			{
				return;
			}

			_server = new TcpServer("LobbyServer");
			_server.OnAddClient += new TcpServer.AddClientCallback(delegate(TcpEndPoint client)
			{
				// Signature stays null until the first packet of at least 4 bytes arrives.
				LobbyMember member = new LobbyMember();
				lock (this)
				{
					Members.Add(client, member);
				}

				// One builder per connection, kept across receive callbacks, so its state is never
				// shared between clients.
				LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
				client.OnReceive += new TcpEndPoint.ReceiveCallback(delegate(TcpEndPoint endpoint, byte[] buffer, int len)
				{
					int offset = 0;
					lock (this)
					{
						// Drops data from an endpoint already removed, for example after a failed
						// signature.
						if (!Members.ContainsKey(endpoint))
						{
							return;
						}
					}
					// Only the first usable packet is treated as a signature. Whichever language's
					// resource it matches is later used to localise messages for this client.
					if (member.Signature == null)
					{
						if (len >= 4)
						{
							member.Signature = Encoding.ASCII.GetString(buffer, 0, 4);
							if (!member.Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _en)) &&
								!member.Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _jp)))
							{
								LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.Error);
								lock (this)
								{
									// On a mismatch the member is only dropped from Members; the
									// check above then discards anything the endpoint sends later.
									Members.Remove(endpoint);
								}
								return;
							}
							// Skips the signature: a 20-byte first packet leaves offset 4 and len
							// 16 of UTF-8 command text.
							offset = 4;
							len -= 4;
						}
						else
						{
							// A packet shorter than 4 bytes is discarded, and Signature stays
							// null, so the next packet is checked as a signature again.
							LogWriter.Instance.Out("Signature Error", LogWriter.LogLevel.Error);
							return;
						}
					}

					foreach (LobbyCommand command in commandBuffer.Input(Encoding.UTF8.GetString(buffer, offset, len)))
					{
						LogWriter.Instance.Out("Server Receive:[" + command.GetMessageType() + "]", LogWriter.LogLevel.Network);
						// Unknown message types are ignored without a reply.
						if (_receiveTable.ContainsKey(command.GetMessageType()))
						{
							var onReceive = _receiveTable[command.GetMessageType()];
							if (onReceive != null)
							{
								onReceive(endpoint, command);
							}
						}
					}
				});

				// On disconnect, the member's app hears a bye, every app drops the member, and the
				// endpoint leaves Members. Apps left empty and not public are then deleted. The
				// lock is re-entrant, so RemoveEmptyApps can take it again inside.
				client.OnDisconnect += new TcpEndPoint.DisconnectCallback(delegate(TcpEndPoint endpoint)
				{
					lock (this)
					{
						if (Members.ContainsKey(endpoint))
						{
							LobbyCommandBye send = new LobbyCommandBye() {MemberName = Members[endpoint].Name};
							// Sent while the member is still in Members with App set, so its
							// app-mates are found; a member that never joined has no App and
							// reaches nobody.
							SendToApp(Members[endpoint], send);

							foreach (LobbyApp app in _apps)
								app.RemoveMember(Members[endpoint]);

							Members.Remove(endpoint);
						}

						RemoveEmptyApps();
					}
					LogWriter.Instance.Out("Total:[" + Members.Count() + "]", LogWriter.LogLevel.Normal);
				});
			});

		    // Forwards server errors to OnError only if a handler is attached.
		    _server.OnError = message =>
		    {
		        if (OnError!=null)
		        {
		            OnError(message);
		        }
		    };
			_server.Start(LobbyPort);
		}

		/// <summary>
		/// Members is left as it is.
		/// </summary>
		public void Shutdown()
		{
			if (_server != null)
			{
				_server.Shutdown();
				_server = null;
			}
		}

		/// <summary>
		/// Adds a private app whose default room name comes from the command, with an empty
		/// welcome-message table. A name already present, compared ignoring case, gets an
		/// "AppFound" error.
		/// </summary>
		bool OnCreateApp(TcpEndPoint client, LobbyCommand command)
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
		/// Does nothing when no app has the name, or when a matching app has members or is public;
		/// otherwise removes every app with that name.
		/// </summary>
		bool OnDestroyApp(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandDestroyApp destroyAppCommand = command as LobbyCommandDestroyApp;

			lock (this)
			{
				if (_apps.Count(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase)) == 0)
				{
					return true;
				}

				if (_apps.Count(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase) &&
					(x.Members.Count() > 0 || x.PublicApp)) > 0)
				{
					return true;
				}

				_apps.RemoveAll(x => x.Name.Equals(destroyAppCommand.App, StringComparison.OrdinalIgnoreCase));
			}
			return true;
		}

		/// <summary>
		/// Checks run in order: version, app, duplicate name, password, default room. The first
		/// failure sends a localised error followed by Disconnected.
		/// </summary>
		bool OnJoin(TcpEndPoint client, LobbyCommand command)
        {
			LobbyCommandJoin joinCommand = command as LobbyCommandJoin;

			lock (this)
			{
				int ver = int.Parse(joinCommand.Version);
				// "299" is rejected and "300" accepted.
				if (ver < 300)
				{
					LogWriter.Instance.Out("Error: Old version [" + joinCommand.Version + "]", LogWriter.LogLevel.Error);
					SendError(client, "ErrorVersion");
					SendToMember(client, new LobbyCommandDisconnected());

					return true;
				}

				IEnumerable<LobbyApp> apps = _apps.Where(x => x.Name.Equals(joinCommand.AppName, StringComparison.OrdinalIgnoreCase));
				if (apps.Count() == 0)
				{
					LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
					SendError(client, "WrongApp");
					SendToMember(client, new LobbyCommandDisconnected());

					return true;
				}
				LobbyApp app = apps.First();

				// Names must be unique within one app, ignoring case; other apps may reuse them.
				if (app.Members.Count(x => x.Name.Equals(joinCommand.MemberName, StringComparison.OrdinalIgnoreCase)) > 0)
				{
					LogWriter.Instance.Out("Error: Same name [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
					SendError(client, "SameName");
					SendToMember(client, new LobbyCommandDisconnected());

					return true;
				}

				// Returns null only when the name is registered and the password differs.
				User user = getUser(app.Name, joinCommand.MemberName, joinCommand.Password);
				if (user == null)
				{
					LogWriter.Instance.Out("Error: Password error [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
					SendError(client, "WrongUserNamePassword");
					SendToMember(client, new LobbyCommandDisconnected());

					return true;
				}

				// Every joiner lands in the app's default room, RoomName. If the app lacks that
				// room, the join fails with the same "WrongApp" error as an unknown app.
				IEnumerable<LobbyRoom> rooms = app.Rooms.Where(x => x.Name.Equals(app.RoomName, StringComparison.OrdinalIgnoreCase));
				if (rooms.Count() == 0)
				{
					LogWriter.Instance.Out("Error: Wrong app [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Error);
					SendError(client, "WrongApp");
					SendToMember(client, new LobbyCommandDisconnected());

					return true;
				}
				LobbyRoom room = rooms.First();

				// Both lists are sent before this member is added, so the member list excludes the
				// joiner.
				SendToMember(client, new LobbyCommandRoom() { Rooms = app.Rooms.ToList() });
				SendToMember(client, new LobbyCommandMember() { Members = app.Members.ToList() });

				// Fills in the empty member that was created when the connection was accepted.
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

				// The echo reaches everyone in the app, the joiner included. It carries the
				// server's version, a blank password, and the stored Link, which is the registered
				// user's link or null for an unregistered name.
				joinCommand.Version = LobbyVersion.ToString();
				joinCommand.Password = "";
				joinCommand.Link = Members[client].Link;
				joinCommand.Address = Members[client].Address;
				SendToApp(Members[client], joinCommand);
				LogWriter.Instance.Out("Login. [" + joinCommand.MemberName + "]", LogWriter.LogLevel.Normal);
				LogWriter.Instance.Out("Total:[" + Members.Count() + "]", LogWriter.LogLevel.Normal);

				// The room join is announced after the login echo, and Connected is sent to the
				// joiner last.
				room.AddMember(Members[client]);
				SendToApp(Members[client], new LobbyCommandJoinRoom() {Room = room.Name, MemberName = Members[client].Name});

				SendToMember(client, new LobbyCommandConnected());

				// The welcome text is read from app.Message under "en" or "jp" to match the
				// signature. If neither signature matches, an empty message is sent.
				if (app.Message.Count() > 0)
				{
					string str = "";
					if (Members[client].Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _en)))
					{
						str = app.Message["en"];
					}
					else if (Members[client].Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _jp)))
					{
						str = app.Message["jp"];
					}
					SendToMember(client, new LobbyCommandSystem() {Message = str});
				}
			}
			return true;
		}

		/// <summary>
		/// Updates the registered user's link under the old name, then broadcasts the change with
		/// the password blanked before the member's fields are overwritten. App and Room stay as
		/// they are.
		/// </summary>
		bool OnChange(TcpEndPoint client, LobbyCommand command)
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
		/// The member stays in Members until the connection's disconnect callback removes it.
		/// </summary>
		bool OnBye(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandBye byeCommand = command as LobbyCommandBye;

			lock (this)
			{
				if (Members.ContainsKey(client))
				{
					byeCommand.MemberName = Members[client].Name;
					SendToApp(Members[client], byeCommand);
					LogWriter.Instance.Out("Logout. [" + byeCommand.MemberName + "]", LogWriter.LogLevel.Normal);
				}
			}

			SendToMember(client, new LobbyCommandDisconnected());
			return true;
		}

		bool OnSend(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandSend sendCommand = command as LobbyCommandSend;

			// Replaces any client-supplied name with the name held by the server before the chat
			// goes to the room.
			sendCommand.MemberName = Members[client].Name;
			SendToRoom(Members[client], sendCommand);
			return true;
		}

		bool OnHost(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandHost hostCommand = command as LobbyCommandHost;

			// A member can be either host or guest, never both at once.
			if (Members[client].Host || Members[client].Connect)
			{
				// 既にホストまたはゲスト中なのでエラー
				SendError(client, "CantHost");
			}
			else
			{
				lock (this)
				{
					Members[client].Host = true;
					// The host always holds order 1; guests get 2 and up from GetOrder.
					Members[client].Order = 1;
				}

				hostCommand.MemberName = Members[client].Name;
				SendToApp(Members[client], hostCommand);
			}

			return true;
		}

		bool OnConnect(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandConnect connectCommand = command as LobbyCommandConnect;

			if (Members[client].Host || Members[client].Connect)
			{
				// 既にホストまたはゲスト中なのでエラー
				SendError(client, "CantConnect");
			}
			else
			{
				lock (this)
				{
					// 指定されたホストを見つける。
					IEnumerable<KeyValuePair<TcpEndPoint, LobbyMember>> sessions = Members.Where(x => x.Value.Name.Equals(connectCommand.Host));
					IEnumerable<KeyValuePair<TcpEndPoint, LobbyMember>> guests = Members.Where(x => x.Value.ConnectTo != null && x.Value.ConnectTo.Name.Equals(connectCommand.Host, StringComparison.OrdinalIgnoreCase));
					if (sessions.Count() == 0)
					{
						// ホストセッションが見つかりません
						SendError(client, "MemberNotFound");
						return true;
					}
					KeyValuePair<TcpEndPoint, LobbyMember> session = sessions.First();
					if (!session.Value.Host)
					{
						// ホストではない
						SendError(client, "SessionNotFound");
						return true;
					}

					// 既に八人いる
					if (guests.Count() >= MaxPlayer - 1)
					{
						SendError(client, "PlayerLimit");
						return true;
					}

					session = sessions.First();
					LobbyMember host = session.Value;

					// Computed before Connect and ConnectTo are set, so this guest does not count
					// itself.
					Members[client].Order = GetOrder(host, Members[client]);

					// ゲストの処理
					Members[client].Connect = true;
					Members[client].ConnectTo = host;

					// Host and Room are blanked. The app then receives the guest's name, the
					// host's name and address, and the guest's order.
					connectCommand.Host = "";
					connectCommand.Room = "";
					connectCommand.MemberFrom = Members[client].Name;

					// コネクト=接続先
					connectCommand.MemberTo = host.Name;
					connectCommand.AddressTo = host.Address;

					// コネクト=ゲストの順番
					connectCommand.Order = Members[client].Order;

					SendToApp(Members[client], connectCommand);
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the lowest order from 2 to MaxPlayer that no guest of this host holds; guests
		/// are matched by reference to the host object. With guests at 2 and 4 it returns 3, and
		/// with all of 2 to 8 taken it returns 9. A guest that is itself a host gets 1.
		/// </summary>
		int GetOrder(LobbyMember host, LobbyMember guest)
		{
			if (guest.Host)
			{
				return 1;
			}

			IEnumerable<int> parts = Members.Values.Where(x => x.ConnectTo == host).OrderBy(x => x.Order).Select(x => x.Order);
			for (int index = 2; index < MaxPlayer + 1; index++)
			{
				if (!parts.Contains(index))
				{
					// 使われていないOrderを再利用する
					return index;
				}
			}

			// 新しいOrderを作成する
			return MaxPlayer + 1;
		}

		bool OnCancel(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandCancel cancelCommand = command as LobbyCommandCancel;

			if (Members.ContainsKey(client))
			{
				// Calls the member's Cancel and tells the member's room.
				Members[client].Cancel();

				cancelCommand.MemberName = Members[client].Name;
				SendToRoom(Members[client], cancelCommand);
			}

			return true;
		}

		bool OnCreateUser(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandCreateUser createUserCommand = command as LobbyCommandCreateUser;

			// The user is registered in the app named by the command, which need not be the
			// sender's app. Only the sender gets a reply, and it carries a blank password. An
			// unknown app and a taken name both produce "UserExist".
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

		bool OnDeleteUser(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandDeleteUser deleteUserCommand = command as LobbyCommandDeleteUser;

			// No reply is sent, whatever DeleteUser returns.
			DeleteUser(deleteUserCommand.App, deleteUserCommand.Name);
			return true;
		}

		bool OnGameStart(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandGameStart gameStartCommand = command as LobbyCommandGameStart;

			// Calls the member's GameStart and tells the room; OnGameOver below does the same with
			// GameOver.
			Members[client].GameStart();

			gameStartCommand.MemberName = Members[client].Name;
			SendToRoom(Members[client], gameStartCommand);
			return true;
		}

		bool OnGameOver(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandGameOver gameOverCommand = command as LobbyCommandGameOver;

			Members[client].GameOver();

			gameOverCommand.MemberName = Members[client].Name;
			SendToRoom(Members[client], gameOverCommand);
			return true;
		}

        /// <summary>
        /// The sender's app must match exactly one entry, and room names are unique within it,
        /// ignoring case. The creator is not put into the new room.
        /// </summary>
        bool OnCreateRoom(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandCreateRoom createRoomCommand = command as LobbyCommandCreateRoom;

			lock (this)
			{
				IEnumerable<LobbyApp> apps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
				if (apps.Count() != 1)
				{
					SendError(client, "RoomNotFound");
					return true;
				}
				LobbyApp app = apps.First();

				if (app.Rooms.Count(x => x.Name.Equals(createRoomCommand.Room, StringComparison.OrdinalIgnoreCase)) > 0)
				{
					SendError(client, "RoomFound");
					return true;
				}

				app.AddRoom(new LobbyRoom() { Name = createRoomCommand.Room, Password = createRoomCommand.Password, Message = createRoomCommand.Message });
			}

			// The app sees only "ON" or "OFF" and no message; for example, an empty password
			// becomes "OFF". The room's message is sent later, only to members who join it.
			createRoomCommand.Password = createRoomCommand.Password.Equals(string.Empty) ? "OFF" : "ON";
            createRoomCommand.Message = "";
			SendToApp(Members[client], createRoomCommand);

			LogWriter.Instance.Out("Room information:[" + createRoomCommand.Room + "]", LogWriter.LogLevel.Normal);
			return true;
		}

		/// <summary>
		/// Returns false when the sender's app is not found exactly once. An unknown room is
		/// ignored, and no one is told about the removal.
		/// </summary>
		bool OnDestroyRoom(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandDestroyRoom destroyRoomCommand = command as LobbyCommandDestroyRoom;

			lock (this)
			{
				IEnumerable<LobbyApp> apps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
				if (apps.Count() != 1)
				{
					return false;
				}
				LobbyApp app = apps.First();

				IEnumerable<LobbyRoom> rooms = app.Rooms.Where(x => x.Name.Equals(destroyRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
				if (rooms.Count() == 0)
				{
					return true;
				}

				app.RemoveRoom(rooms.First());
			}
			return true;
		}

		bool OnJoinRoom(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandJoinRoom joinRoomCommand = command as LobbyCommandJoinRoom;

			lock (this)
			{
				IEnumerable<LobbyApp> apps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
				if (apps.Count() != 1)
				{
					return false;
				}

				IEnumerable<LobbyRoom> rooms = apps.First().Rooms.Where(x => x.Name.Equals(joinRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
				if (rooms.Count() == 0)
				{
					SendError(client, "RoomNotFound");
					return true;
				}
				LobbyRoom room = rooms.First();

				// Compared with ordinal equality, so case matters; a room created with an empty
				// password needs an empty password to join.
				if (room.Password != joinRoomCommand.Password)
				{
					SendError(client, "WrongRoomPassword");
					return true;
				}

				room.AddMember(Members[client]);

				joinRoomCommand.Password = "";
				joinRoomCommand.MemberName = Members[client].Name;
				SendToApp(Members[client], joinRoomCommand);

				// The room's message goes only to the joining member.
				if (!rooms.First().Message.Equals(string.Empty))
				{
					SendToMember(client, new LobbyCommandSystem() {Message = room.Message});
				}
			}

			return true;
		}

		bool OnQuitRoom(TcpEndPoint client, LobbyCommand command)
		{
			LobbyCommandQuitRoom quitRoomCommand = command as LobbyCommandQuitRoom;

			lock (this)
			{
				IEnumerable<LobbyApp> apps = _apps.Where(x => x.Name.Equals(Members[client].App, StringComparison.OrdinalIgnoreCase));
				if (apps.Count() != 1)
				{
					return false;
				}
				LobbyApp app = apps.First();

				IEnumerable<LobbyRoom> rooms = app.Rooms.Where(x => x.Name.Equals(quitRoomCommand.Room, StringComparison.OrdinalIgnoreCase));
				if (rooms.Count() == 0)
				{
					LogWriter.Instance.Out("Not exist room:[" + quitRoomCommand.Room + "]", LogWriter.LogLevel.Normal);
					return true;
				}

				// After the member leaves, the app's RemoveEmptyRooms runs for this member.
				rooms.First().RemoveMember(Members[client]);

				quitRoomCommand.MemberName = Members[client].Name;
				SendToApp(Members[client], quitRoomCommand);

				app.RemoveEmptyRooms(Members[client]);
			}

			return true;
		}

		/// <summary>
		/// Accepted and answered with nothing.
		/// </summary>
		bool OnPing(TcpEndPoint client, LobbyCommand command)
		{
			return true;
		}

		/// <summary>
		/// Every member whose App equals the sender's, ignoring case, receives the command, the
		/// sender included. Recipients are gathered under the lock, and the sends come after this
		/// method's own lock is released. A sender with no App reaches nobody.
		/// </summary>
		public void SendToApp(LobbyMember memberFrom, LobbyCommand command)
		{
			Dictionary<TcpEndPoint, LobbyMember> sendtoList = new Dictionary<TcpEndPoint, LobbyMember>();
			lock (this)
			{
				foreach (var member in Members)
				{
					if (memberFrom.App != null && memberFrom.App.Equals(member.Value.App, StringComparison.OrdinalIgnoreCase))
					{
						sendtoList.Add(member.Key, member.Value);
					}
				}
			}
			foreach (var sendto in sendtoList)
			{
				SendToMember(sendto.Key, command);
			}
		}

		void SendToRoom(LobbyMember memberFrom, LobbyCommand command)
		{
			// A member with no room gets its own command back and nobody else does.
			if (memberFrom.Room == null)
			{
				KeyValuePair<TcpEndPoint, LobbyMember> pair = Members.Where(x => x.Value == memberFrom).First();
				SendToMember(pair.Key, command);
			}
			else
			{
				Dictionary<TcpEndPoint, LobbyMember> sendtoList = new Dictionary<TcpEndPoint, LobbyMember>();
				lock (this)
				{
					foreach (var member in Members)
					{
						// App names are compared ignoring case, but room names must match exactly.
						if (memberFrom.App != null && memberFrom.App.Equals(member.Value.App, StringComparison.OrdinalIgnoreCase) &&
							memberFrom.Room.Equals(member.Value.Room))
						{
							sendtoList.Add(member.Key, member.Value);
						}
					}
				}
				foreach (var sendto in sendtoList)
				{
					SendToMember(sendto.Key, command);
				}
			}
		}

		void SendToMember(TcpEndPoint sendto, LobbyCommand command)
		{
			LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
			// Output is called twice, once for the bytes and once for the log line.
			byte[] buffer = Encoding.UTF8.GetBytes(commandBuffer.Output(command));
			LogWriter.Instance.Out("Server Send:[" + commandBuffer.Output(command) + "]", LogWriter.LogLevel.Network);
			sendto.Send(buffer, buffer.Length);
		}

		/// <summary>
		/// Looks up "Lobby_" + name in the culture chosen by the signature, so "RoomFound" reads
		/// "Lobby_RoomFound". If neither signature matches, culture is null.
		/// </summary>
		void SendError(TcpEndPoint sendto, string name)
		{
			CultureInfo culture = null;
			if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _en)))
			{
				culture = _en;
			}
			else if (Members[sendto].Signature.Equals(ResourceManager.Instance.GetString(null, "Lobby_Meta", _jp)))
			{
				culture = _jp;
			}
            SendToMember(sendto, new LobbyCommandError() { Message = ResourceManager.Instance.GetString(null, "Lobby_" + name, culture) });
		}

		/// <summary>
		/// Returns false when the app is not found exactly once or the user name is already
		/// registered. The Users table is guarded by locking the app object rather than the lobby.
		/// </summary>
		bool CreateUser(string appName, string user, string password, string link)
		{
			var apps = _apps.Where(x => x.Name.Equals(appName, StringComparison.OrdinalIgnoreCase));
			if (apps.Count() != 1)
			{
				return false;
			}
			LobbyApp app = apps.First();
			lock (app)
			{
				if (app.Users.ContainsKey(user))
				{
					return false;
				}
				app.Users.Add(user, new User { Name = user, Password = password, Link = link });
			}

			if (app.PublicApp)
			{
				return true ;
			}

			return true;
		}

		/// <summary>
		/// Returns false only when the app is not found exactly once.
		/// </summary>
		bool DeleteUser(string appname, string user)
		{
			var apps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
			if (apps.Count() != 1)
			{
				return false;
			}
			LobbyApp app = apps.First();

			if (app.PublicApp)
			{
				return true;
			}

			return true;
		}

		User getUser(string appname, string user, string password)
		{
			// Returns null when the app is not found exactly once, and join then reports a
			// password error.
			var apps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
			if (apps.Count() != 1)
			{
				return null;
			}
			LobbyApp app = apps.First();
			// A registered name joins only with its password; any other name joins as it is.
			lock (app)
			{
				if (app.Users.TryGetValue(user, out User registered))
				{
					return registered.Password == password ? registered : null;
				}
			}

			// An unregistered name gets a fresh User with only Name set, so its Link is null.
			return new User { Name = user };
		}

		/// <summary>
		/// Replaces the stored Link only for a registered name; an unregistered name changes
		/// nothing and still returns true.
		/// </summary>
		bool ChangeUser(string appname, string user, string password, string link)
		{
			var apps = _apps.Where(x => x.Name.Equals(appname, StringComparison.OrdinalIgnoreCase));
			if (apps.Count() != 1)
			{
				return false;
			}
			LobbyApp app = apps.First();
			lock (app)
			{
				if (app.Users.TryGetValue(user, out User registered))
				{
					registered.Link = link;
				}
			}

			if (app.PublicApp)
			{
				return true;
			}

			return true;
		}

		/// <summary>
		/// Removes every non-public app that has no members.
		/// </summary>
		public void RemoveEmptyApps()
		{
			List<LobbyApp> removeApps = new List<LobbyApp>();
			lock (this)
			{
				foreach (var app in _apps)
				{
					if (app.Members.Count() == 0 &&
						app.PublicApp == false)
					{
						removeApps.Add(app);
					}
				}
			}
			foreach (var removeApp in removeApps)
			{
				_apps.Remove(removeApp);
			}
		}
	}
}
