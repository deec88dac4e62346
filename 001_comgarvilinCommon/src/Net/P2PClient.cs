/*
 * Connects the players of one session over TCP in a star. One instance can host a TcpServer on
 * ServerPort, and every instance, the host included, joins as a client; the host dials localhost.
 * Send first delivers a message to this instance's own OnReceive and then to the server
 * connection. The server relays each frame to every registered client whose player ID differs from
 * the message's PlayerID, so a player never gets its own message back. On AddPlayer the server
 * first replays the known players to the newcomer; when a client drops it broadcasts RemovePlayer.
 * _clients is changed under lock(this), and StartP2PServer must run before StartP2PClient for the
 * host to connect to itself.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// Holds both roles at once: the server-side fields (_p2pserver, _clients) and the client-side
    /// fields (_p2pclient, _server) are independent and can be active together.
    /// </summary>
    public class P2PClient
    {
        /// <summary>
        /// Per-connection record the host builds from each AddPlayer so it can replay that player
        /// to players who join later.
        /// </summary>
        private class PlayerInfo
        {
            public string ID { get; set; }
            public string Name { get; set; }
            public Color PlayerColor { get; set; }
            public int Version { get; set; }
        };

        private TcpServer _p2pserver;
        private TcpClient _p2pclient;

        /// <summary>
        /// 接続先のエンドポイント 
        /// </summary>
        private TcpEndPoint _server;

        /// <summary>
        /// Callbacks are plain delegate fields. OnReceive gets every message this instance sends or
        /// receives, OnDisconnectP2P fires when the server connection drops, and OnError gets the
        /// error text of the TcpServer or TcpClient.
        /// </summary>
        public delegate void ReceiveCallback(P2PMessage message);
        public delegate void DisconnectP2PCallback();
        public delegate void ErrorCallback(string message);
        public delegate Task InformationCallback(string message);

        /// <summary>
        /// メッセージ受信のコールバック
        /// </summary>
        public ReceiveCallback OnReceive;
        public DisconnectP2PCallback OnDisconnectP2P;
        public ErrorCallback OnError;
        public InformationCallback OnInformation;

        /// <summary>
        /// プレイヤー登録のコールバック
        /// </summary>
        /// <returns>登録不可ならメッセージ、可能ならnullを返す</returns>
        public delegate string CanAddPlayerCallback();
        /// <summary>
        /// The host asks this for each new connection; a non-null string refuses the player and is
        /// sent back to it inside a P2PMessageError.
        /// </summary>
        public CanAddPlayerCallback CanAddPlayer;

        /// <summary>
        /// プレイヤーのGUID
        /// </summary>
        public string PlayerID { get; set; }
        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string PlayerName { get; set; }
        /// <summary>
        /// プレイヤー色
        /// </summary>
        public Color PlayerColor { get; set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectionType Connection { get; set; }

        /// <summary>
        ///  アプリ名
        /// </summary>
        public string AppName { get;  set; }

        /// <summary>
        /// ローカルモード
        /// </summary>
        public bool IsLocal { get;  set; }

        /// <summary>
        /// P2P接続用管理
        /// </summary>
        public UPnP Upnp { get; set; }

        /// <summary>
        /// ポート確保モード
        /// </summary>
        public OpenPortMode OpenPort { get; set; }

        /// <summary>
        /// ポート確保モード
        /// </summary>
        public enum OpenPortMode
        {
            NotOpen // ポートを確保しない
            , Keep // ポートを確保し続ける
        }

        /// <summary>
        /// 使用するサーバーポート。
        /// </summary>
        public static int ServerPort = 56731;

        /// <summary>
        /// 接続状態
        /// </summary>
        public enum ConnectionType
        {
            NoConnect // 非接続状態
            , Host  // サーバー
            , Connect // クライアント
        }

        /// <summary>
        /// 現在のクライアント
        /// </summary>
        Dictionary<TcpEndPoint, PlayerInfo> _clients = new Dictionary<TcpEndPoint, PlayerInfo>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public P2PClient()
        {
            IsLocal = false;
            Upnp = null;

            // A fresh GUID string identifies this player in every message it builds; the other
            // fields stay null or off until the caller sets them.
            PlayerID = Guid.NewGuid().ToString();
            PlayerName = null;
            Connection = ConnectionType.NoConnect;
            AppName = null;
            OpenPort = OpenPortMode.Keep;
        }

        /// <summary>
        /// P2Pサーバーの開始
        /// </summary>
        public void StartP2PServer()
        {
            // Players registered in an earlier session are dropped before the new server starts
            // accepting connections.
            lock (this)
            {
                _clients.Clear();
            }

            LogWriter.Instance.Out("P2P Host[" + PlayerName + "] Port[" + ServerPort.ToString() + "]");

            _p2pserver = new TcpServer("P2PServer");
            // Each accepted connection goes to ServerAddClient and each dropped one to
            // ServerRemoveClient; errors are forwarded to OnError if it is set.
            _p2pserver.OnAddClient = ServerAddClient;
            _p2pserver.OnRemoveClient = ServerRemoveClient;
            _p2pserver.OnError = (message) =>
            {
                if (OnError != null) OnError(message);
            };
            _p2pserver.Start(ServerPort);
        }

        /// <summary>
        /// P2Pサーバーの終了
        /// </summary>
        public void EndP2PServer()
        {
            // Does nothing when no server was started. Clearing the field means a later
            // StartP2PClient no longer treats this instance as the host.
            if (_p2pserver != null)
            {
                _p2pserver.Shutdown();
                _p2pserver = null;
            }
        }

        /// <summary>
        /// P2Pサーバーへの接続
        /// </summary>
        /// <param name="server">対象IPアドレス</param>
        public void StartP2PClient(string server)
        {
            LogWriter.Instance.Out("P2PClient: Start");

            LogWriter.Instance.Out("Connecting to [" + server + "]");

            // In local mode no socket is opened: the AddPlayer goes through Send, which returns
            // right after delivering it to OnReceive.
            if (IsLocal)
            {
                var message = new P2PMessageAddPlayer() { PlayerID = this.PlayerID, PlayerName = this.PlayerName, PlayerColor = this.PlayerColor, Version = ApplicationVersion.Instance.GetVersion() };
                this.Send(message);
            }
            else
            {
                // When this instance hosts, it joins its own server through localhost instead of
                // the given address.
                var server_mode = _p2pserver != null;

                _p2pclient = new TcpClient("P2PClient[" + server + "]");
                _p2pclient.OnAddClient += ClientAddClient;
                _p2pclient.OnRemoveClient += ClientRemoveClient;
                _p2pclient.OnError += (message) =>
                {
                    if (OnError != null) OnError(message);
                };

                // Connect returns before the connection exists; ClientAddClient runs later from
                // the socket callback.
                _p2pclient.Connect(server_mode ? "localhost" : server , ServerPort);

                LogWriter.Instance.Out("P2P Client[" + server + "] Port[" + ServerPort.ToString() + "]");
            }
        }

        /// <summary>
        /// P2Pサーバーへの切断
        /// </summary>
        public void EndP2PClient()
        {
            // Only asks the TcpClient to disconnect; _server is cleared by ClientRemoveClient, not
            // here.
            if (_p2pclient != null)
            {
                _p2pclient.Disconnect();
            }
            LogWriter.Instance.Out("P2PClient: End");
        }

        /// <summary>
        /// ローカルのP2Pサーバーが追加された。
        /// </summary>
        /// <param name="endpoint">サーバーのエンドポイント</param>
        void ServerAddClient(TcpEndPoint endpoint)
        {
            // ゲームに参加させない場合
            if (CanAddPlayer != null)
            {
                // A refused endpoint gets an error frame carrying this host's PlayerID and is
                // never subscribed to ServerReceive. Nothing it sends is read or relayed, and it
                // never enters _clients.
                var message = CanAddPlayer();
                if (message != null)
                {
                    var builder_error = new P2PMessageBuilder();
                    var buffer_error = builder_error.Output(new P2PMessageError() { PlayerID = this.PlayerID, Message = message });
                    endpoint.Send(buffer_error, buffer_error.Length);
                    return;
                }
            }
            // An accepted connection is not yet in _clients; it is registered only when its
            // AddPlayer arrives in ServerReceive.
            endpoint.OnReceive += ServerReceive;
        }

        /// <summary>
        /// クライアント接続で追加された時
        /// </summary>
        /// <param name="endpoint">サーバーへのエンドポイント</param>
        void ClientAddClient(TcpEndPoint endpoint)
        {
            // Stored so Send can reach the server from now on.
            _server = endpoint;
            endpoint.OnReceive += ClientReceive;

            LogWriter.Instance.Out("Send Version to [" + ServerPort.ToString() + "]");

            // ローカルのサーバにプレイヤー追加
            LogWriter.Instance.Out("Send AddPlayer to [" + ServerPort.ToString() + "]");

            var message = new P2PMessageAddPlayer() { PlayerID = this.PlayerID, PlayerName = this.PlayerName, PlayerColor = this.PlayerColor, Version= ApplicationVersion.Instance.GetVersion() };
            var builder = new P2PMessageBuilder();
            var buffer = builder.Output(message);
            // The own AddPlayer is delivered locally by hand, because the server skips recipients
            // whose ID matches the message's PlayerID and so never echoes this join back.
            OnReceive(message);
            endpoint.Send(buffer, buffer.Length);
        }

        /// <summary>
        /// ローカルのP2Pサーバーが削除された。
        /// </summary>
        /// <param name="endpoint">対象のエンドポイント</param>
        void ServerRemoveClient(TcpEndPoint endpoint)
        {
            // ローカルのサーバにプレイヤー削除
            LogWriter.Instance.Out("Send RemovePlayer to [" + PlayerName + "]");

            // Connections that never sent AddPlayer, refused ones included, are not in _clients
            // and produce no RemovePlayer.
            if (OnReceive != null && _clients.ContainsKey(endpoint))
            {
                var playerID = _clients[endpoint].ID;
                lock (this)
                {
                    _clients.Remove(endpoint);
                }
                // Send delivers the RemovePlayer to this host's OnReceive. When the host is also
                // connected as a client, it goes on to ServerReceive, which relays it to the
                // remaining players.
                this.Send(new P2PMessageRemovePlayer() { PlayerID = playerID });
            }
        }

        /// <summary>
        /// クライアント接続で削除された時
        /// </summary>
        /// <param name="endpoint">サーバーへのエンドポイント</param>
        void ClientRemoveClient(TcpEndPoint endpoint)
        {
            // After this, _server is null and Send reaches only the local OnReceive.
            if (OnDisconnectP2P != null)
            {
                OnDisconnectP2P();
            }
            lock (this)
            {
                _server = null;
            }
        }

        /// <summary>
        /// メッセージをローカルのサーバに送信
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void Send(P2PMessage message)
        {
            // Local delivery comes first in every mode, because the server never returns a message
            // to the player named in its PlayerID.
            OnReceive(message); // 自身も受信

            if (IsLocal) return;

            // Taking the same lock as ClientRemoveClient keeps _server from being cleared between
            // the null check and the send.
            lock (this)
            {
                if (_server != null)
                {
                    var builder = new P2PMessageBuilder();
                    var buffer = builder.Output(message);
                    _server.Send(buffer, buffer.Length);
                }
            }
        }

        /// <summary>
        /// ローカルのサーバからデータを受信した場合の処理
        /// </summary>
        /// <param name="endpoint">接続先</param>
        /// <param name="buffer">受信したデータ</param>
        /// <param name="len">受信したバイト</param>
        void ClientReceive(TcpEndPoint endpoint, byte[] buffer, int len)
        {
            // Each buffer is decoded into zero or more complete messages, which go to OnReceive in
            // order.
            var builder = new P2PMessageBuilder();
            foreach (var message in builder.Input(buffer, len))
            {
                if (OnReceive != null)
                {
                    OnReceive(message);
                }
            }
        }

        /// <summary>
        /// 接続したP2Pクライアントのデータを受信した場合の処理
        /// P2Pのサーバーはローカルセットされているので分ける必要ないが構造を見やすくするために分けている。
        /// </summary>
        /// <param name="endpoint">接続元</param>
        /// <param name="buffer">受信したバイト列</param>
        /// <param name="len">受信したバイト</param>
        void ServerReceive(TcpEndPoint endpoint, byte[] buffer, int len)
        {
            var builder = new P2PMessageBuilder();
            foreach (var message in builder.Input(buffer, len))
            {
                // Relaying and registration run under lock(this), so they do not interleave with
                // ServerRemoveClient changing _clients.
                var add = message as P2PMessageAddPlayer;
                lock (this)
                {
                // Order matters here. The newcomer first gets one AddPlayer per player already
                // registered and is only then added, so the relay loop below sends its own
                // AddPlayer to everyone except itself.
                if (add != null)
                {
                    // 加入しているプレイヤーを追加メッセージを送る
                    foreach (var client in _clients)
                    {
                        // Replayed entries keep each stored player's own ID, name, color and
                        // version.
                        var add2 = new P2PMessageAddPlayer() {
                              PlayerID = client.Value.ID
                            , PlayerName = client.Value.Name
                            , PlayerColor = client.Value.PlayerColor
                            , Version = client.Value.Version
                        };
                        var builder2 = new P2PMessageBuilder();
                        var buffer2 = builder2.Output(add2);
                        endpoint.Send(buffer2, buffer2.Length);
                    }

                    // クライアントへのエンドポイントから参加したプレイヤーの情報を取得
                    _clients.Add(endpoint, new PlayerInfo() { ID = add.PlayerID, Name = add.PlayerName, PlayerColor = add.PlayerColor, Version = add.Version });
                }

                // Relay rule: the frame goes to every registered endpoint except those whose
                // player ID equals the message's PlayerID.
                foreach (var client in _clients)
                {
                    // メッセージに含まれているプレイヤーが送信してきたプレイヤーではない場合は送信する
                    if (client.Value.ID != message.PlayerID)
                    {
                        var builder2 = new P2PMessageBuilder();
                        var buffer2 = builder2.Output(message);
                        client.Key.Send(buffer2, buffer2.Length);
                    }
                }
                }
            }
        }

    }
}
