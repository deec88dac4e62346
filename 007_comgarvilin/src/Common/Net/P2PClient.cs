/*
 * Runs a relayed player session over TCP. A process may host a TcpServer that relays messages
 * between its connections, and each participant, the host included, can run a TcpClient to that
 * server. Outgoing messages go through Send, which first hands them to OnReceive locally and then
 * writes them to the server. ServerReceive decodes each connection's bytes with that connection's
 * own P2PMessageBuilder, registers players on AddPlayer and stores per-endpoint started and
 * player-limit flags from commands. It forwards other messages to every registered player whose ID
 * differs from the sender's. Shared dictionaries are guarded by lock(this), and a timer sends a
 * ping every five seconds while the client runs.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using com.garvilin.Common.Log;
using com.garvilin.Common.Util;
using com.garvilin.Common.Primitive;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// P2Pクライアント
    /// </summary>
    public class P2PClient
    {
        /// <summary>
        /// ポート
        /// </summary>
        public static int ServerPort = 56731;

        /// <summary>
        /// サーバ
        /// </summary>
        private TcpServer _p2pserver;

        /// <summary>
        /// クライアント
        /// </summary>
        private TcpClient _p2pclient;

        /// <summary>
        /// サーバのポイント
        /// </summary>
        private TcpEndPoint _server;

        /// <summary>
        /// クライアントのリスト
        /// </summary>
        class PlayerInfo
        {
            /// <summary>
            /// プレーヤーID
            /// </summary>
            public String ID { get; set; }

            /// <summary>
            /// プレーヤー名
            /// </summary>
            public String Name { get; set; }

            /// <summary>
            /// プレーヤーのカラー
            /// </summary>
            public Color PlayerColor { get; set; }

            /// <summary>
            /// プラットフォーム
            /// </summary>
            public String Platform { get; set; }

            /// <summary>
            /// バージョン
            /// </summary>
            public int Version { get; set; }

            /// <summary>
            /// ルームホスト
            /// </summary>
            public String Host { get; set; }

            /// <summary>
            /// プレーヤータイプ
            /// </summary>
            public int PlayerType { get; set; }
        }

        /// <summary>
        /// クライアントのリスト
        /// </summary>
        private Dictionary<TcpEndPoint, PlayerInfo> _clients = new Dictionary<TcpEndPoint, PlayerInfo>();

        /// <summary>
        /// サーバのバッファ
        /// </summary>
        private Dictionary<TcpEndPoint, P2PMessageBuilder> _serverBuffer = new Dictionary<TcpEndPoint, P2PMessageBuilder>();

        /// <summary>
        /// クライアントのバッファ
        /// </summary>
        private Dictionary<TcpEndPoint, P2PMessageBuilder> _clientBuffer = new Dictionary<TcpEndPoint, P2PMessageBuilder>();

        /// <summary>
        /// 黙らせる
        /// </summary>
        private Dictionary<TcpEndPoint, String> _shutUp = new Dictionary<TcpEndPoint, string>();

        /// <summary>
        /// ゲーム開始したグループ
        /// </summary>
        private Dictionary<TcpEndPoint, String> _started = new Dictionary<TcpEndPoint, String>();

        /// <summary>
        /// プレーヤー制限したグループ
        /// </summary>
        private Dictionary<TcpEndPoint, String> _playerLimit = new Dictionary<TcpEndPoint, String>();

        /// <summary>
        /// プレーヤーID
        /// </summary>
        public String PlayerID { get; set; }

        /// <summary>
        /// プレーヤー名
        /// </summary>
        public String PlayerName { get; set; }

        /// <summary>
        /// プレーヤー角
        /// </summary>
        public Color PlayerColor { get; set; }

        /// <summary>
        /// プラットフォーム
        /// </summary>
        public String Platform { get; set; }

        /// <summary>
        /// ホスト
        /// </summary>
        public String Host { get; set; }

        /// <summary>
        /// P2P通信の状態
        /// </summary>
        public ConnectionType Connection { get; set; }

        /// <summary>
        /// アプリの名前
        /// </summary>
        public String AppName { get; set; }

        /// <summary>
        /// 自分がホストか
        /// </summary>
        public bool IsLocal { get; set; }
        
        /// <summary>
        /// ギャラリーか
        /// </summary>
        public bool IsGallery { get; set; }

        /// <summary>
        /// UPnP
        /// </summary>
        public UPnP Upnp { get; set; }

        /// <summary>
        /// ポートを開く
        /// </summary>
        public OpenPortMode OpenPort { get; set; }

        /// <summary>
        /// コールバック
        /// </summary>
        /// <param name="message">メッセージ</param>
        public delegate void ReceiveCallback(P2PMessage message);

        /// <summary>
        /// コールバック
        /// </summary>
        public ReceiveCallback OnReceive;

        /// <summary>
        /// P2P通信の状態
        /// </summary>
        public enum ConnectionType
        {
            /// <summary>
            /// 未接続
            /// </summary>
            NoConnect,

            /// <summary>
            /// ホスト
            /// </summary>
            Host,

            /// <summary>
            /// クライアント
            /// </summary>
            Connect
        };

        /// <summary>
        /// ポートを開く
        /// </summary>
        public enum OpenPortMode
        {
            /// <summary>
            /// 閉じたまま
            /// </summary>
            NotOpen,

            /// <summary>
            /// 開いたまま
            /// </summary>
            Keep
        };

        /// <summary>
        /// コールバック
        /// </summary>
        public delegate void DisconnectP2PCallback();

        /// <summary>
        /// コールバック
        /// </summary>
        public DisconnectP2PCallback OnDisconnectP2P;

        /// <summary>
        /// エラーコールバック
        /// </summary>
        /// <param name="error">エラー</param>
        public delegate void ErrorCallback(TcpEndPoint.ErrorCode error);

        /// <summary>
        /// コールバック
        /// </summary>
        public ErrorCallback OnError;

        /// <summary>
        /// 通知コールバック
        /// </summary>
        /// <param name="message">メッセージ</param>
        public delegate void InformationCallback(String message);

        /// <summary>
        /// コールバック
        /// </summary>
        public InformationCallback OnInformation;

        /// <summary>
        /// 定期的にPINGを送り続ける
        /// </summary>
        private Timer _ping;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerID">プレーヤーID</param>
        public P2PClient(String playerID)
        {
            // The defaults are: not local, not a gallery player, no connection and OpenPort set to
            // Keep. PlayerName and Host stay null until the caller sets them.
            IsLocal = false;
            IsGallery = false;
            Upnp = null;
            PlayerID = playerID;
            PlayerName = null;
            Host = null;
            Connection = ConnectionType.NoConnect;
            AppName = null;
            OpenPort = OpenPortMode.Keep;
        }

        /// <summary>
        /// サーバ開始
        /// </summary>
        public void StartP2PServer()
        {
            // Clearing the players and buffers under the lock drops any state left from an earlier
            // session before the new server starts accepting connections.
            lock (this)
            {
                _clients.Clear();
                _clientBuffer.Clear();
                _serverBuffer.Clear();
            }

            LogWriter.Instance.Out("P2P Host[" + PlayerName + "] Port[" + ServerPort + "]", LogWriter.LogLevel.Info);
            // The error lambda reads OnError when an error occurs, so a handler assigned after
            // StartP2PServer still receives server errors.
            _p2pserver = new TcpServer("P2PServer");
            _p2pserver.OnAddClient = ServerAddClient;
            _p2pserver.OnRemoveClient = ServerRemoveClient;
            _p2pserver.OnError = (error) => OnError?.Invoke(error);
            _p2pserver.Start(ServerPort);
        }

        /// <summary>
        /// サーバ終了
        /// </summary>
        public void EndP2PServer()
        {
            // Setting the field back to null matters because StartP2PClient checks it to decide
            // whether this process hosts the server.
            if (_p2pserver != null)
            {
                _p2pserver.Shutdown();
                _p2pserver = null;
            }
        }

        /// <summary>
        /// クライアント開始
        /// </summary>
        public void StartP2PClient(String serverAddress, String host)
        {
            LogWriter.Instance.Out("P2PClient: Start", LogWriter.LogLevel.Info);
            LogWriter.Instance.Out("Connecting. server[" + serverAddress + "] host[" + host + "]", LogWriter.LogLevel.Info);

            // Host is stored before either branch because both kinds of AddPlayer message carry it
            // as the room to join.
            Host = host;

            // ローカルホスト
            if (IsLocal)
            {
                // サーバに自分を知らせる
                Send(new P2PMessageAddPlayer
                {
                    PlayerID = PlayerID,
                    PlayerName = PlayerName,
                    PlayerColor = PlayerColor,
                    Platform = Platform,
                    Version = ApplicationVersion.Instance.GetVersion(),
                    Host = Host
                });

                // In local mode no socket is opened and no ping timer starts. The AddPlayer
                // reaches only OnReceive through Send, and it carries no PlayerType.
                return;
            }

            // サーバと同居しているか
            var selfhost = _p2pserver != null;

            // クライアント開始
            _p2pclient = new TcpClient("P2PClient[" + serverAddress + "]");
            _p2pclient.OnAddClient += ClientAddClient;
            _p2pclient.OnRemoveClient += ClientRemoveClient;
            _p2pclient.OnError += (error) => OnError?.Invoke(error);
            // When this process also hosts the server, the client connects to localhost instead of
            // the given address, on the same ServerPort.
            _p2pclient.Connect(selfhost ? "localhost" : serverAddress, ServerPort);

            LogWriter.Instance.Out("P2P Client[" + serverAddress + "] Port[" + ServerPort + "]", LogWriter.LogLevel.Info);

            // 定期的にPINGを打つ
            _ping = new Timer((_) =>
                {
                    // A ping is a command whose player ID and command are both "p". ServerReceive
                    // treats it like any other command and only logs it without forwarding.
                    // Because the ping goes through Send, the local OnReceive also sees every
                    // ping.
                    var command = new P2PMessageCommand
                    {
                        PlayerID = "p",
                        Command = "p",
                        Message = "",
                    };
                    Send(command);
                }, null, 5000, 5000);

            LogWriter.Instance.Out("P2P Client ping start", LogWriter.LogLevel.Info);
        }

        /// <summary>
        /// クライアント終了
        /// </summary>
        public void EndP2PClient()
        {
            // ping終了
            if (_ping != null)
            {
                // The timer is disposed first so no ping is sent while the connection is being
                // dropped.
                _ping.Dispose();
                _ping = null;
            }
            LogWriter.Instance.Out("P2P Client ping end", LogWriter.LogLevel.Info);

            if (_p2pclient != null)
            {
                _p2pclient.Disconnect();
            }

            LogWriter.Instance.Out("P2PClient: End", LogWriter.LogLevel.Info);
        }

        /// <summary>
        /// コネクト
        /// </summary>
        private bool ServerAddClient(TcpEndPoint endpoint)
        {
            // Each accepted endpoint gets its own builder, so bytes from different connections are
            // never mixed while messages are decoded. Dictionary.Add throws if the same endpoint
            // is added twice.
            _serverBuffer.Add(endpoint, new P2PMessageBuilder());
            endpoint.OnReceive += ServerReceive;
            return true;
        }

        /// <summary>
        /// クライアントアド
        /// </summary>
        private bool ClientAddClient(TcpEndPoint endpoint)
        {
            // The single builder for the server connection is keyed by its endpoint and is removed
            // again in ClientRemoveClient.
            _clientBuffer.Add(endpoint, new P2PMessageBuilder());

            // Storing the endpoint in _server is what lets Send write to the network; until then
            // Send only calls OnReceive.
            _server = endpoint;
            endpoint.OnReceive += ClientReceive;

            LogWriter.Instance.Out("Send Version to [" + ServerPort + "]", LogWriter.LogLevel.Info);
            LogWriter.Instance.Out("Send AddPlayer to [" + ServerPort + "]", LogWriter.LogLevel.Info);

            // サーバに自分を知らせる
            var command = new P2PMessageAddPlayer
            {
                PlayerID = PlayerID,
                PlayerName = PlayerName,
                PlayerColor = PlayerColor,
                Platform = Platform,
                Version = ApplicationVersion.Instance.GetVersion(),
                Host = Host,
                PlayerType = IsGallery ? 1 : 0,
            };

            // The AddPlayer is encoded once and delivered locally so the player's own entry
            // appears, and then it is sent to the server. A PlayerType of 1 marks a gallery
            // player, whom ServerReceive exempts from player limits.
            var buffer = new P2PMessageBuilder().Output(command);
            OnReceive?.Invoke(command);
            endpoint.Send(buffer, buffer.Length);
            return true;
        }

        /// <summary>
        /// サーバ終了ハンドル
        /// </summary>
        private async void ServerRemoveClient(TcpEndPoint endpoint)
        {
            LogWriter.Instance.Out("Send RemovePlayer to [" + PlayerName + "]");

            // RemovePlayerメッセージをすべてに送る
            var id = "";
            // The leaving endpoint's player ID is looked up at most five times, 500 ms apart
            // (about 2.5 s in all), so an AddPlayer that has not been registered yet still has
            // time to arrive.
            for (var i = 0; i < 5; i++)
            {
                lock (this)
                {
                    if (_clients.ContainsKey(endpoint))
                    {
                        id = _clients[endpoint].ID;
                        break;
                    }
                    LogWriter.Instance.Out("No RemovePlayer", LogWriter.LogLevel.Error);
                }
                await Task.Delay(500);
            }

            // An endpoint that never registered a player causes no RemovePlayer.
            if (id.Equals(""))
            {
                return;
            }

            // The RemovePlayer is passed to ServerReceive as if the leaving endpoint had sent it.
            // That path forwards it to the other players and removes the endpoint's player and
            // buffer.
            var remove = new P2PMessageRemovePlayer
            {
                PlayerID = id
            };
            var buffer = new P2PMessageBuilder().Output(remove);
            ServerReceive(endpoint, buffer, buffer.Length);
        }

        /// <summary>
        /// クライアント終了ハンドル
        /// </summary>
        private void ClientRemoveClient(TcpEndPoint endpoint)
        {
            // 終了処理
            if (OnDisconnectP2P != null)
            {
                OnDisconnectP2P();
            }
            lock (this)
            {
                // _server is cleared under the same lock that Send holds, so Send cannot write to
                // the closed connection after this.
                _server = null;
            }

            if (_clientBuffer.ContainsKey(endpoint))
            {
                // The connection's decode buffer is dropped, and a later connection gets a fresh
                // one in ClientAddClient.
                _clientBuffer.Remove(endpoint);
            }
        }

        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void Send(P2PMessage message)
        {
            // Every outgoing message is delivered locally first, so the sender handles its own
            // message just like messages from others. The server does not send it back, because
            // forwarding skips the sender's player ID.
            OnReceive?.Invoke(message);

            // In local mode nothing is written to the network; the local OnReceive call above is
            // the whole delivery.
            if (IsLocal)
            {
                return;
            }

            lock (this)
            {
                if (_server != null)
                {
                    // Encoding and writing happen inside the lock, so _server cannot become null
                    // between the null check and the send.
                    var buffer = new P2PMessageBuilder().Output(message);
                    _server.Send(buffer, buffer.Length);
                }
            }
        }

        /// <summary>
        /// クライアント受信
        /// </summary>
        private void ClientReceive(TcpEndPoint endpoint, Byte[] buffer, int len)
        {
            // One read can yield zero, one or several complete messages, and each is delivered in
            // the order it was decoded.
            foreach (var message in _clientBuffer[endpoint].Input(buffer, len))
            {
                OnReceive?.Invoke(message);
            }
        }

        /// <summary>
        /// サーバ受信
        /// </summary>
        private void ServerReceive(TcpEndPoint endpoint, Byte[] buffer, int len)
        {
            // Data from an endpoint whose buffer was removed after a RemovePlayer is dropped here.
            if (!_serverBuffer.ContainsKey(endpoint))
            {
                return;
            }

            // The decoded messages are handled one by one, and each one ends up rejected,
            // recorded, or forwarded.
            IEnumerable<P2PMessage> messageList = _serverBuffer[endpoint].Input(buffer, len);
            foreach (var message in messageList)
            {
                // コマンド
                if (message is P2PMessageCommand command)
                {
                    lock (this)
                    {
                        // Commands set or clear per-endpoint flags whose Message text is later
                        // sent to rejected joiners. For example, "Started true" with Message m
                        // stores m for this endpoint until "Started false" arrives.
                        if (command.Command == "Started true")
                        {
                            _started[endpoint] = command.Message;
                        }
                        if (command.Command == "PlayerLimit true")
                        {
                            _playerLimit[endpoint] = command.Message;
                        }
                        if (command.Command == "Started false")
                        {
                            if (_started.ContainsKey(endpoint))
                            {
                                _started.Remove(endpoint);
                            }
                        }
                        if (command.Command == "PlayerLimit false")
                        {
                            if (_playerLimit.ContainsKey(endpoint))
                            {
                                _playerLimit.Remove(endpoint);
                            }
                        }
                    }
                    if (command.Command == "p")
                    {
                        new P2PMessageBuilder().Output(new P2PMessageCommand
                        {
                            PlayerID = "p",
                            Command = "p",
                            Message = ""
                        });
                    }
                    LogWriter.Instance.Out("Command [" + command.PlayerID + "] [" + command.Command + "]");
                    // Commands, pings included, are only recorded and logged here, never forwarded
                    // to other players.
                    continue;
                }
                else if(message is P2PMessageAddPlayer addPlayer)
                {
                    // ゲーム開始確認
                    String error_message = null;
                    lock (this)
                    {
                        // The joiner's Host is matched against the IDs of registered players to
                        // find the room host's endpoint, whose flags decide whether the joiner is
                        // admitted.
                        var started = _clients.Where(x => x.Value.ID == addPlayer.Host);
                        if (started.Count() > 0 && _started.ContainsKey(started.First().Key))
                        {
                            error_message = _started[started.First().Key];
                        }

                        // プレーヤー制限確認
                        if (started.Count() > 0 && _playerLimit.ContainsKey(started.First().Key) && addPlayer.PlayerType != 1)
                        {
                            // When both flags are set, the player-limit text replaces the started
                            // text. Gallery players (PlayerType 1) skip the limit check but not
                            // the started check.
                            error_message = _playerLimit[started.First().Key];
                        }
                    }

                    // エラーメッセージのみを送る
                    if (error_message != null)
                    {
                        var error = new P2PMessageError
                        {
                            PlayerID = PlayerID,
                            Message = error_message
                        };
                        var error_buffer = new P2PMessageBuilder().Output(error);
                        // A rejected joiner receives only the error and is not registered, so its
                        // later messages fail the sender check below.
                        endpoint.Send(error_buffer, error_buffer.Length);

                        continue;
                    }

                    // すでにいる相手に送る
                    lock (this)
                    {
                        // The newcomer first gets an AddPlayer for each existing player and is
                        // then registered. Falling through below forwards its own AddPlayer to
                        // everyone else.
                        foreach (var item in _clients)
                        {
                            var send = new P2PMessageAddPlayer
                            {
                                PlayerID = item.Value.ID,
                                PlayerName = item.Value.Name,
                                PlayerColor = item.Value.PlayerColor,
                                Platform = item.Value.Platform,
                                Version = item.Value.Version,
                                Host = item.Value.Host,
                                PlayerType = item.Value.PlayerType,
                            };
                            var send_buffer = new P2PMessageBuilder().Output(send);
                            endpoint.Send(send_buffer, send_buffer.Length);
                        }

                        // A second AddPlayer from an endpoint that is already registered makes
                        // Dictionary.Add throw.
                        _clients.Add(endpoint, new PlayerInfo
                        {
                            ID = addPlayer.PlayerID,
                            Name = addPlayer.PlayerName,
                            PlayerColor = addPlayer.PlayerColor,
                            Platform = addPlayer.Platform,
                            Version = addPlayer.Version,
                            Host = addPlayer.Host,
                            PlayerType = addPlayer.PlayerType
                        });
                    }

                    LogWriter.Instance.Out("AddPlayer [" + addPlayer.PlayerID + "] to [" + addPlayer.Host + "]", LogWriter.LogLevel.Info);
                    LogWriter.Instance.Out("Players [" + _clients.Count + "]", LogWriter.LogLevel.Info);
                }
                else
                {
                    // 接続元に登録されたプレーヤーのメッセージのみ扱う
                    bool matched;
                    lock (this)
                    {
                        // Other messages are accepted only when this endpoint has a registered
                        // player whose ID equals the message's PlayerID, so one connection cannot
                        // send as another player.
                        matched = _clients.TryGetValue(endpoint, out var sender) && sender.ID == message.PlayerID;
                    }
                    if (!matched)
                    {
                        continue;
                    }
                }

                // その他の相手
                List<KeyValuePair<TcpEndPoint, PlayerInfo>> targets;
                lock (this)
                {
                    // A snapshot is taken so the sends run outside the lock while other threads
                    // may change _clients.
                    targets = _clients.ToList();
                }
                foreach (var item in targets)
                {
                    // Recipients are chosen by player ID, not by endpoint, so every entry with a
                    // different ID receives the message.
                    if (item.Value.ID != message.PlayerID)
                    {
                        var send_buffer = new P2PMessageBuilder().Output(message);
                        item.Key.Send(send_buffer, send_buffer.Length);
                    }
                }

                // メッセージタイプで分別
                if (message is P2PMessageRemovePlayer remove)
                {
                    // By this point the removal has already been forwarded; only then is the
                    // leaving endpoint's player dropped.
                    lock (this)
                    {
                        // リストから削除する
                        if (_clients.ContainsKey(endpoint))
                        {
                            _clients.Remove(endpoint);
                            LogWriter.Instance.Out("RemovePlayer [" + remove.PlayerID + "]", LogWriter.LogLevel.Info);
                            LogWriter.Instance.Out("Players [" + _clients.Count + "]", LogWriter.LogLevel.Info);

                            // This endpoint's started and limit flags are cleared only when no
                            // players remain after the removal.
                            if (_clients.Count == 0)
                            {
                                lock (this)
                                {
                                    if (_started.ContainsKey(endpoint))
                                    {
                                        _started.Remove(endpoint);
                                    }
                                    if (_playerLimit.ContainsKey(endpoint))
                                    {
                                        _playerLimit.Remove(endpoint);
                                    }
                                }
                            }
                        }

                        if (_serverBuffer.ContainsKey(endpoint))
                        {
                            // Removing the buffer makes the check at the start of ServerReceive
                            // ignore any further data from this endpoint.
                            _serverBuffer.Remove(endpoint);
                        }
                    }
                }
            }
        }
    }
}
