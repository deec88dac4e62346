/*
 * Client side of a line-based lobby protocol over TCP. It finds the lobby server, connects, sends
 * requests such as join, room and game-state commands, and turns each received command into
 * changes to the member and room lists held by the LobbyClient base. Init must run before Join: it
 * sets host and port and builds _receiveTable, the table ReceiveCommand uses to pick a handler by
 * message type. Join connects, and once the endpoint exists it sends the meta identifier and then
 * the join, or create-user followed by join; it also starts a 60-second ping timer. The other
 * request methods send nothing until the server's "connected" command sets _login, and they log
 * socket failures and rethrow them as IOException. A handler that returns false makes
 * ReceiveCommand close the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using com.garvilin.Common.Resource;
using com.garvilin.Common.Log;
using com.garvilin.Common.Util;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
	public class LobbyClientProxy : LobbyClient
	{
		/// <summary>
		/// Sent as the Version string ("300") in every join request.
		/// </summary>
		private const int lobbyVersion = 300;
		/// <summary>
		/// Queried by Init only when it is given an empty host; the reply is either "host:port" or
		/// "error:&lt;Japanese message&gt;:&lt;English message&gt;".
		/// </summary>
		public static string LobbySelectURL = "";

		private string _host = "";
		private int _port;
		private LobbyRoom _currentRoom;
		private string _localName;
		private bool _login = false;
		private System.Windows.Threading.DispatcherTimer _ping;
		/// <summary>
		/// Maps a received message type name to its handler; filled by Init and only read by
		/// ReceiveCommand.
		/// </summary>
		private Dictionary<string, OnReceive> _receiveTable;
		/// <summary>
		/// Set by the TcpClient's OnAddClient callback in Join; until then SendCommand drops every
		/// command without sending or raising an error.
		/// </summary>
		private TcpEndPoint _endpoint;

		/// <summary>
		/// A handler returns false when the connection should be closed after the command has been
		/// handled.
		/// </summary>
		private delegate bool OnReceive(LobbyCommand commands);

		/// <summary>
		/// 接続状態
		/// </summary>
		/// <returns></returns>
		public override bool IsLogin()
		{
			return _login;
		}

		/// <summary>
		/// When true, a received "error" command disconnects even while logged in; OnErrorHandle
		/// reads this flag.
		/// </summary>
		public bool IsDisconnectOnError
		{
			get;
			set;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="http"></param>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public override async Task Init(HTTP http, string host, int port)
		{
			// Init resets the flag to true, so callers that want errors ignored must clear it
			// after Init.
			this.IsDisconnectOnError = true;

			// ロビーへの接続設定
			// すでに使用中だった場合に備える
			Destroy();

			if (host == "")
			{
				http.Init();
				// ロビー設定JSONを取得する
				bool res = await http.Execute(LobbySelectURL, "GET");
				if (!res)
				{
					LogWriter.Instance.Out("Lobby.Init: " + http.Message, LogWriter.LogLevel.levelError);
					throw new Exception(http.Message);
				}
				// Example: a reply of "name:4000" gives _host "name" and _port 4000; a reply with
				// no ':' fails the count check and throws FormatException.
				string[] param = http.ResData.Split(':');
				if (param.Count() < 2)
				{
					throw new FormatException();
				}

				// An error reply carries one message per language, and all of them go to the
				// caller in a single MultiMessageException.
				if (param[0] == "error")
				{
					Dictionary<string, string> messages = new Dictionary<string, string>();
					messages["ja-JP"] = param[1];
					messages["us-EN"] = param[2];
					throw new MultiMessageException() { MultiMessage = messages};
				}
				else
				{
					_host = param[0];
					// int.Parse throws a FormatException if the port field is not a number.
					_port = int.Parse(param[1]);
				}
			}
			else
			{
				// An explicit host skips the HTTP lookup, and port is used as given.
				_host = host;
				_port = port;
			}

			// 受信メッセージ初期設定
			this._receiveTable = new Dictionary<string, OnReceive>()
			{
				{ "connected", new OnReceive(OnConnected) },
				{ "disconnected", new OnReceive(OnDisconnected) },
				{ "error", new OnReceive(OnErrorHandle) },
				{ "system", new OnReceive(OnSystem) },
				{ "shutdown", new OnReceive(OnShutdown) },
				{ "join", new OnReceive(OnJoin) },
				{ "change", new OnReceive(OnChange) },
				{ "bye", new OnReceive(OnBye) },
				{ "send", new OnReceive(OnSend) },
				{ "host", new OnReceive(OnHost) },
				{ "connect", new OnReceive(OnConnect) },
				{ "gamestart", new OnReceive(OnGameStart) },
				{ "gameover", new OnReceive(OnGameOver) },
				{ "cancel", new OnReceive(OnCancel) },
				{ "createroom", new OnReceive(OnCreateRoom) },
				{ "destroyroom", new OnReceive(OnDestroyRoom) },
				{ "joinroom", new OnReceive(OnJoinRoom) },
				{ "quitroom", new OnReceive(OnQuitRoom) },
				{ "room", new OnReceive(OnRoom) },
				{ "member", new OnReceive(OnMember) },
				{ "createuser", new OnReceive(OnCreateUser) },
			};
		}

		/// <summary>
		/// 使用中止
		/// </summary>
		public override void Destroy()
		{
			if (_ping != null)
			{
				_ping.Stop();
			}
		}

		/// <summary>
		/// ロビーに参加
		/// </summary>
		/// <param name="playerName"></param>
		/// <param name="playerPassword"></param>
		public override void Join(bool createapp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string link, string clientaddress, bool canhost)
		{
			// _login becomes true only when the server's "connected" command arrives, not when the
			// socket opens.
			if (_login)
			{
				return;
			}

			// Handlers compare incoming member names against this name, ignoring case, to spot
			// events about the local player.
			this._localName = playerName;

			TcpClient tcp = new TcpClient("LobbyClient[" + _localName + "]");
			// Runs once the TCP connection is established. ReceiveCommand is attached before
			// anything is sent, so it is already in place for the server's replies.
			tcp.OnAddClient += delegate(TcpEndPoint endpoint)
			{
				this._endpoint = endpoint;
				_endpoint.OnReceive += ReceiveCommand;

				// MetaLobby ID送信
				byte[] data = Encoding.UTF8.GetBytes(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_Meta"));
				// The meta identifier goes out as raw UTF-8 bytes without the type and count lines
				// that SendCommand adds.
				_endpoint.Send(data, data.Length);

				// アプリケーション作成を要求
				if (createapp)
				{
					// The app creation request goes out before the user creation or join request.
					SendCommand(new LobbyCommandCreateApp() { App = appName, Room = globalRoom });
				}

				// ユーザ作成を要求
				if (createUser)
				{
					// ユーザ作成後、ログイン処理を行う
					AddCallback("createuser", (command) =>
					{
						// ロビー参加要求
						SendCommand(
							new LobbyCommandJoin()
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
							}
						);
						// ReceiveCommand ignores this return value; only the return value of the
						// handler in _receiveTable decides whether to disconnect.
						return true;
					});

					// ロビーメンバー登録要求
					SendCommand(
						new LobbyCommandCreateUser()
						{
							App = appName,
							Name = playerName,
							Password = playerPassword,
							Link = link
						}
					);
				}
				else
				{
					// ロビー参加要求
					SendCommand(
						new LobbyCommandJoin()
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
						}
					);
				}
			};
			// On a transport error, the local lobby state is cleared as if the server had
			// disconnected, and then the message is passed to OnError subscribers.
			tcp.OnError += delegate(string message)
			{
				OnDisconnected(new LobbyCommandDisconnected());

				if (OnError != null)
				{
					OnError(message);
				}
			};
			tcp.Connect(_host, _port);

			// Created after Connect returns. It sends a ping every 60 seconds on this thread's
			// dispatcher until Destroy stops it.
			this._ping = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
			this._ping.Interval = new TimeSpan(0, 0, 60);
			this._ping.Tick += (sender, e) =>
			{
				SendCommand(new LobbyCommandPing());
			};
			this._ping.Start();
		}

		/// <summary>
		/// ロビーから参加抜け
		/// </summary>
		public override void Bye()
		{
			// Not logged in: nothing is sent. When logged in, the local member is removed by OnBye
			// once the server echoes the bye.
			if (!_login)
			{
				return;
			}

			try
			{
				SendCommand(new LobbyCommandBye() { MemberName = this._localName });
			}
			catch(SocketException e)
			{
				// The socket error is logged with its original message, and the caller gets a
				// localized connection error instead.
				LogWriter.Instance.Out("Lobby.Bye: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// 部屋作成
		/// </summary>
		/// <param name="roomName"></param>
		/// <param name="password"></param>
		public override bool CreateRoom(string roomName, string password, string message)
		{
			// Returns false without sending when not logged in, when the name is empty, or when it
			// matches the current room ignoring case (for example "Room1" against "room1"). True
			// only means the request was sent; the room appears when "createroom" is received.
			if (!_login)
			{
				return false;
			}

			try
			{
				// 無題はなし
				if (roomName == "")
				{
					return false;
				}

				// カレントの名前と同じ場合予約を行わない
				if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				SendCommand(new LobbyCommandCreateRoom()
				{
					Room = roomName,
					Password = password,
					Message = message
				});

				return true;
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.CreateRoom: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// 部屋に参加
		/// </summary>
		/// <param name="roomName"></param>
		/// <param name="password"></param>
		public override bool JoinRoom(string roomName, string password)
		{
			if (!_login)
			{
				return false;
			}

			try
			{
				// カレントの名前と同じ場合予約を行わない
				if (_currentRoom != null && roomName.Equals(_currentRoom.Name, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}

				SendCommand(new LobbyCommandJoinRoom()
				{
					Room = roomName,
					Password = password,
				});

				return true;
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.JoinRoom: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// 部屋から抜ける
		/// </summary>
		/// <param name="roomName"></param>
		public override void QuitRoom(string roomName)
		{
			if (!_login)
			{
				return;
			}

			try
			{
				// _currentRoom is cleared only when OnQuitRoom receives the echo for the local
				// name.
				SendCommand(new LobbyCommandQuitRoom()
				{
					Room = roomName
				});
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.QuitRoom: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// ユーザ情報を変更する
		/// </summary>
		/// <param name="oldPlayerName"></param>
		/// <param name="newPlayerName"></param>
		/// <param name="playerPassword"></param>
		public override void Change(string appVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link)
		{
			if (!_login)
			{
				return;
			}

			try
			{
				// Local member data is updated only when the server sends the change back and
				// OnChange applies it.
				SendCommand(new LobbyCommandChange()
				{
					OldName = oldPlayerName,
					NewName = newPlayerName,
					Password = playerPassword,
					Color = color,
					Status = status,
					Info = info,
					Link = link,
					AppVersion = appVersion
				});
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Change: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// HOSTに名乗りを上げる
		/// </summary>
		public override void Host()
		{
			if (!_login)
			{
				return;
			}

			try
			{
				// Requires a current room, because the room name is read from _currentRoom, which
				// is set only by OnJoinRoom.
				SendCommand(new LobbyCommandHost() { Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Host: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// プレイヤーに接続する
		/// </summary>
		/// <param name="playerName"></param>
		public override void Connect(string playerName)
		{
			if (!_login)
			{
				return;
			}

			try
			{
				// The Host field carries the name of the player to connect to; the pairing is
				// recorded when OnConnect receives it.
				SendCommand(new LobbyCommandConnect() { Host = playerName, Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Connect: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// ゲーム開始を宣言
		/// </summary>
		public override void GameStart()
		{
			if (!_login)
			{
				return;
			}

			try
			{
				SendCommand(new LobbyCommandGameStart() { Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameStart: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// ゲーム終了を宣言
		/// </summary>
		public override void GameOver()
		{
			if (!_login)
			{
				return;
			}

			try
			{
				SendCommand(new LobbyCommandGameOver() { Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameOver: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// 参加拒否＆ホスト登録解除
		/// </summary>
		public override void Cancel()
		{
			if (!_login)
			{
				return;
			}

			try
			{
				SendCommand(new LobbyCommandCancel() { Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.Cancel: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// 会話
		/// </summary>
		public override void SendMessage(string message)
		{
			if (!_login)
			{
				return;
			}

			try
			{
				// The local player's own chat line is not added again when the server relays it,
				// because OnSend skips messages from _localName.
				SendCommand(new LobbyCommandSend { Message = message, Room = _currentRoom.Name });
			}
			catch (SocketException e)
			{
				LogWriter.Instance.Out("Lobby.GameStart: " + e.Message, LogWriter.LogLevel.levelError);				throw new IOException(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ConnectError"));
			}
		}

		/// <summary>
		/// The server's confirmation of login; from here on the request methods actually send.
		/// </summary>
		private bool OnConnected(LobbyCommand command)
		{
			_login = true;
			return true;
		}

		/// <summary>
		/// Also called directly from the TCP error callback and from OnErrorHandle, where the
		/// return value is not used. When it comes from ReceiveCommand, returning false closes the
		/// endpoint.
		/// </summary>
		private bool OnDisconnected(LobbyCommand command)
		{
			// Stops pinging first, so the timer does not keep sending after disconnect.
			Destroy();

			// 部屋のメンバーを削除する
			foreach (LobbyRoom room in this.GetRooms())
			{
				room.ClearMember();
			}

			// サーバーの情報を削除する
			ClearRoom();
			ClearMember();

			// Clearing the local name and the login flag lets a later Join run again.
			_localName = null;
			_login = false;

			return false;
		}

		/// <summary>
		/// When logged in with IsDisconnectOnError off, the error is ignored and the connection
		/// stays open. In every other case the client disconnects locally and returns false so the
		/// endpoint is closed.
		/// </summary>
		private bool OnErrorHandle(LobbyCommand command)
		{
			if (IsLogin() && !this.IsDisconnectOnError)
			{
				return true;
			}

			OnDisconnected(new LobbyCommandDisconnected());
			return false;
		}

		private bool OnSystem(LobbyCommand command)
		{
			LobbyCommandSystem cmd = command as LobbyCommandSystem;
			this.AddMessage(new LobbyMessage()
			{
				Type = LobbyMessage.MessageType.System,
				Message = cmd.Message
			});
			return true;
		}

		/// <summary>
		/// Nothing changes on shutdown; the connection stays open until a disconnect or error
		/// arrives.
		/// </summary>
		private bool OnShutdown(LobbyCommand command)
		{
			return true;
		}

		private bool OnJoin(LobbyCommand command)
		{
			LobbyCommandJoin cmd = command as LobbyCommandJoin;
			// A new member starts with no host, connection or game-start state; later commands set
			// these.
			LobbyMember user = new LobbyMember()
			{
				Name = cmd.MemberName,
				Host = false,
				Connect = false,
				ConnectTo = null,
				Start = false,
				Color = cmd.Color,
				Status = cmd.Status,
				Info = cmd.Info,
				Link = cmd.Link,
				Address = cmd.Address,
				AppVersion = cmd.AppVersion,
				CanHost = cmd.CanHost,
			};
			// The local player is recognized by comparing names while ignoring case.
			if (cmd.MemberName.Equals(this._localName, StringComparison.OrdinalIgnoreCase))
			{
				// 自分
				this.LocalMember = user;
			}
			this.AddMember(user);

			LogWriter.Instance.Out("Client OnJoin:Name:" + cmd.MemberName + " CanHost:" + cmd.CanHost, LogWriter.LogLevel.levelNormal);
			return true;
		}

		private bool OnChange(LobbyCommand command)
		{
			LobbyCommandChange cmd = command as LobbyCommandChange;
			// A change for an unknown old name is ignored. A known member is updated in place and
			// then re-registered under the new name.
			LobbyMember user = this.GetMember(cmd.OldName);
			if (user != null)
			{
				user.Name = cmd.NewName;
				user.Color = cmd.Color;
				user.Status = cmd.Status;
				user.Info = cmd.Info;
				user.Link = cmd.Link;
				user.AppVersion = cmd.AppVersion;

				// ユーザーリスト更新
				LobbyMember oldUser = GetMember(cmd.OldName);
				if (oldUser != null)
				{
					RemoveMember(oldUser);
				}
				AddMember(user);
			}

			return true;
		}

		/// <summary>
		/// Removes the member from each room that lists exactly one member with that name (ignoring
		/// case), then from the global list. LocalMember is cleared for the local name even if that
		/// member was never in the list.
		/// </summary>
		private bool OnBye(LobbyCommand command)
		{
			LobbyCommandBye cmd = command as LobbyCommandBye;
			LobbyMember user;

			user = this.GetMember(cmd.MemberName);
			if (user != null)
			{
				// 部屋から削除
				foreach (LobbyRoom room in this.GetRooms())
				{
					if (room.Members.Where(x => x.Name.Equals(user.Name, StringComparison.OrdinalIgnoreCase)).Count() == 1)
					{
						room.RemoveMember(user);
					}
				}

				// グローバル一覧から削除
				this.RemoveMember(user);
			}

			if (cmd.MemberName.Equals(this._localName, StringComparison.OrdinalIgnoreCase))
			{
				// 自分
				this.LocalMember = null;
			}

			return true;
		}

		private bool OnSend(LobbyCommand command)
		{
			LobbyCommandSend cmd = command as LobbyCommandSend;
			// Uses case-sensitive equality, unlike the other handlers. Other players' chat is
			// shown as, for example, "[p1] hi".
			if (cmd.MemberName != _localName)
			{
				this.AddMessage(new LobbyMessage()
				{
					Type = LobbyMessage.MessageType.Chat,
					Message = "[" + cmd.MemberName + "] " + cmd.Message
				});
			}

			return true;
		}

		private bool OnHost(LobbyCommand command)
		{
			LobbyCommandHost cmd = command as LobbyCommandHost;
			LobbyMember user = this.GetMember(cmd.MemberName);
			if (user != null)
			{
				user.Host = true;
				// Order 1 puts the host first among the connection order values that OnConnect
				// takes from the server.
				user.Order = 1;
			}

			return true;
		}

		private bool OnConnect(LobbyCommand command)
		{
			LobbyCommandConnect cmd = command as LobbyCommandConnect;

			LobbyMember user = this.GetMember(cmd.MemberFrom);
			LobbyMember user2 = this.GetMember(cmd.MemberTo);
			// Records the connection only when both member names are known; Order comes from the
			// server.
			if (user != null && user2 != null)
			{
				user.Connect = true;
				user.ConnectTo = user2;
				user.Order = cmd.Order;
			}

			return true;
		}

		private bool OnGameStart(LobbyCommand command)
		{
			LobbyCommandGameStart cmd = command as LobbyCommandGameStart;

			LobbyMember user = this.GetMember(cmd.MemberName);
			if (user != null)
			{
				user.GameStart();
			}

			return true;
		}

		private bool OnGameOver(LobbyCommand command)
		{
			LobbyCommandGameOver cmd = command as LobbyCommandGameOver;

			LobbyMember user = this.GetMember(cmd.MemberName);
			if (user != null)
			{
				user.GameOver();
			}

			return true;
		}

		private bool OnCancel(LobbyCommand command)
		{
			LobbyCommandCancel cmd = command as LobbyCommandCancel;

			LobbyMember user = this.GetMember(cmd.MemberName);
			if (user != null)
			{
				user.Cancel();
			}

			return true;
		}

		/// <summary>
		/// 部屋が作成された
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		private bool OnCreateRoom(LobbyCommand command)
		{
			// The room name and its password state come from the server's createroom broadcast.
			LobbyCommandCreateRoom cmd = command as LobbyCommandCreateRoom;

			this.AddRoom(new LobbyRoom()
			{
				Name = cmd.Room,
				IsPassword = (cmd.Password == "ON"),
			});

			return true;
		}

		/// <summary>
		/// 部屋が破棄された
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		private bool OnDestroyRoom(LobbyCommand command)
		{
			LobbyCommandDestroyRoom cmd = command as LobbyCommandDestroyRoom;

			// A destroy for a room not in the list is ignored.
			LobbyRoom room = GetRoom(cmd.Room);
			if (room != null)
			{
				RemoveRoom(room);
			}

			return true;
		}

		/// <summary>
		/// 部屋に参加した
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		private bool OnJoinRoom(LobbyCommand command)
		{
			LobbyCommandJoinRoom cmd = command as LobbyCommandJoinRoom;

			// A join for an unknown room is ignored; for a known room the member is looked up in
			// the global list and added to that room.
			LobbyRoom room = GetRoom(cmd.Room);
			if (room != null)
			{
				// When the join is by the local player, this room becomes _currentRoom, which
				// Host, Connect, GameStart, GameOver, Cancel and SendMessage read.
				if (_localName.Equals(cmd.MemberName, StringComparison.OrdinalIgnoreCase))
				{
					_currentRoom = room;
				}
				room.AddMember(GetMember(cmd.MemberName));
			}

			return true;
		}

		/// <summary>
		/// 部屋から退出した
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		private bool OnQuitRoom(LobbyCommand command)
		{
			LobbyCommandQuitRoom cmd = command as LobbyCommandQuitRoom;

			LobbyRoom room = GetRoom(cmd.Room);
			if (room != null)
			{
				// The local player leaving clears _currentRoom, so the room-bound requests need a
				// new join first.
				if (_localName.Equals(cmd.MemberName, StringComparison.OrdinalIgnoreCase))
				{
					_currentRoom = null;
				}
				room.RemoveMember(GetMember(cmd.MemberName));
			}

			return true;
		}

		/// <summary>
		/// Nothing changes here; the join is sent by the one-time callback that Join registers for
		/// "createuser".
		/// </summary>
		private bool OnCreateUser(LobbyCommand command)
		{
			return true;
		}

		private bool OnRoom(LobbyCommand command)
		{
			LobbyCommandRoom cmd = command as LobbyCommandRoom;

			// Every room in the server's list is added to the local room list.
			foreach (LobbyRoom r in cmd.Rooms)
			{
				AddRoom(r);
			}

			return true;
		}
		
		private bool OnMember(LobbyCommand command)
		{
			LobbyCommandMember mems = command as LobbyCommandMember;

			foreach (LobbyMember member in mems.Members)
			{
				// Every member goes into the global list; it is also added to a room only when
				// exactly one known room matches member.Room, ignoring case.
				AddMember(member);

				// 部屋ロビーがクライアントで持っている場合はそちらに登録
				if (member.Room != null)
				{
					var rooms = this._rooms.Where(x => x.Name.Equals(member.Room, StringComparison.OrdinalIgnoreCase));
					if (rooms.Count() == 1)
					{
						rooms.First().AddMember(member);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// TCP送信
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		private void SendCommand(LobbyCommand command)
		{
			// Locking on this instance keeps frames from different callers, such as the ping timer
			// and UI requests, from interleaving on the socket.
			lock (this)
			{
				if (_endpoint == null)
				{
					return;
				}
				// A frame is the type line, the field count line, then one line per field, each
				// ending in '\n'. For example, type T with fields a and b is sent as
				// "T\n2\na\nb\n".
				StringBuilder messages = new StringBuilder();
				List<string> commands = command.ToCommands();

				LogWriter.Instance.Out("Client Send:[" + command.GetMessageType() + "]", LogWriter.LogLevel.levelMore);
				messages.Append(command.GetMessageType() + "\n");
				LogWriter.Instance.Out("Client Send:[" + commands.Count.ToString() + "]", LogWriter.LogLevel.levelMore);
				messages.Append(commands.Count.ToString() + "\n");
				foreach (string cmd in commands)
				{
					LogWriter.Instance.Out("Client Send:[" + cmd + "]", LogWriter.LogLevel.levelMore);
					messages.Append(cmd + "\n");
				}
				byte[] data = Encoding.UTF8.GetBytes(messages.ToString());
				_endpoint.Send(data, data.Length);
			}
		}

		/// <summary>
		/// Holds incomplete frame text between reads and hands back each command once all its lines
		/// have arrived.
		/// </summary>
		private LobbyCommandBuilder commandBuffer = new LobbyCommandBuilder();
		/// <summary>
		/// A decoder that keeps state between calls, so it can hold the bytes of a character that
		/// is split between two reads.
		/// </summary>
		private Decoder receiveDecoder = Encoding.UTF8.GetDecoder();

		/// <summary>
		/// 受信
		/// </summary>
		/// <param name="endpoint"></param>
		/// <param name="buffer"></param>
		/// <param name="len"></param>
		private void ReceiveCommand(TcpEndPoint endpoint, byte[] buffer, int len)
		{
			char[] chars = new char[receiveDecoder.GetCharCount(buffer, 0, len)];
			int charCount = receiveDecoder.GetChars(buffer, 0, len, chars, 0);
			string text = new string(chars, 0, charCount);
			LogWriter.Instance.Out("Client Received: " + text, LogWriter.LogLevel.levelMore);
			// receiveDecoder keeps the bytes of a multibyte UTF-8 character split across two reads
			// until the rest arrives. commandBuffer holds partial frames between reads.
			foreach (LobbyCommand command in commandBuffer.Input(text))
			{
				LogWriter.Instance.Out("Client Received: " + command.GetMessageType(), LogWriter.LogLevel.levelMore);
				// Commands whose type is not in _receiveTable are dropped without any handler
				// running.
				if (_receiveTable.ContainsKey(command.GetMessageType()))
				{
					OnReceive callback = _receiveTable[command.GetMessageType()];
					if (callback != null)
					{
						// The table handler runs first, then any callbacks registered with
						// AddCallback for the same type, and only after that is the result used to
						// decide whether to close.
						bool res = callback(command);
						if (CallbackTable.ContainsKey(command.GetMessageType()))
						{
							List<CommandDelegate> removeList = new List<CommandDelegate>();
							foreach (CommandDelegate func in CallbackTable[command.GetMessageType()])
							{
								func(command);
							}
							CallbackTable[command.GetMessageType()].RemoveAll(x => removeList.Contains(x));
						}

						if (!res)
						{
							// A false result from the handler closes this endpoint after all the
							// callbacks have run.
							endpoint.Destroy();
						}
					}
				}
			}
		}
	}
}
