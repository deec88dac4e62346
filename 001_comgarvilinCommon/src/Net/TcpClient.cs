/*
 * Opens one outgoing TCP connection and reports it through callbacks. Connect resolves the host
 * name asynchronously unless it is already an IP address. ConnectInternal connects to the address
 * list and on success wraps the socket in a TcpEndPoint. OnAddClient, OnRemoveClient and OnError
 * fire on DNS or socket callback threads, not on the caller's. A local added flag ties
 * OnRemoveClient to an earlier OnAddClient, and failures are logged and reported with the
 * TcpClient_NoNetwork resource text.
 */
using System;
using System.Net;
using System.Net.Sockets;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    public class TcpClient
    {
        /// <summary>
        /// 通信用ソケット
        /// </summary>
        private Socket _socket;

        /// <summary>
        /// クライアント追加時のコールバック(デリゲート)
        /// </summary>
        public delegate void AddClientCallback(TcpEndPoint client);

        /// <summary>
        /// クライアント追加時のハンドラ
        /// </summary>
        public AddClientCallback OnAddClient;

        /// <summary>
        /// クライアント削除時のコールバック(デリゲート)
        /// </summary>
        public delegate void RemoveClientCallback(TcpEndPoint client);

        /// <summary>
        /// クライアント削除時のハンドラ
        /// </summary>
        public RemoveClientCallback OnRemoveClient;

        /// <summary>
        /// エラー発生のコールバック(デリゲート)
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        public delegate void ErrorCallback(string message);

        /// <summary>
        /// エラー発生ハンドラ
        /// </summary>
        public ErrorCallback OnError;

        /// <summary>
        /// クライアント名
        /// </summary>
        private string _name = "";

        /// <summary>
        /// クライアントの初期化
        /// </summary>
        /// <param name="name">クライアント名</param>
        public TcpClient(string name)
        {
            _name = name;
        }

        /// <summary>
        /// 接続
        /// </summary>
        /// <param name="ipaddress">対象IPアドレス</param>
        /// <param name="port">対象ポート</param>
        public void Connect(String ipaddress, int port)
        {
            IPAddress address = null;
            // A literal address skips DNS and connects directly; anything else goes through
            // BeginGetHostEntry.
            if (IPAddress.TryParse(ipaddress,out address))
            {
                ConnectInternal(new IPAddress[] { address }, port);
            }
            else
            {
                try
                {
                    // DNS failures can appear either right here or later inside the callback
                    // through EndGetHostEntry, so both paths log and report the same way.
                    Dns.BeginGetHostEntry(ipaddress, (ar) =>
                    {
                        try
                        {
                            // 非同期受付終了
                            IPHostEntry IPhost = Dns.EndGetHostEntry(ar);
                            // All resolved addresses are passed on, and BeginConnect tries them in
                            // turn.
                            ConnectInternal(IPhost.AddressList, port);
                        }
                        catch (SocketException e)
                        {
                            LogWriter.Instance.Out("TcpClient[" + _name + "] BeginGetHostEntry SocketException" + e.Message);

                            if (OnError != null)
                            {
                                OnError(ResourceManager.Instance.GetString("TcpClient_NoNetwork"));
                            }
                        }

                    }, null);
                }
                catch (SocketException e)
                {
                    LogWriter.Instance.Out("TcpClient[" + _name + "] BeginGetHostEntry SocketException" + e.Message);

                    if (OnError != null)
                    {
                        OnError(ResourceManager.Instance.GetString("TcpClient_NoNetwork"));
                    }
                }
            }
        }

        /// <summary>
        /// 接続
        /// </summary>
        /// <param name="addressList">対象IPアドレス</param>
        /// <param name="port">対象ポート</param>
        private void ConnectInternal(IPAddress[] addressList, int port)
        {
            // added and endpoint are captured by the lambdas below. added turns true only after
            // OnAddClient has run, and every removal path checks it.
            bool added = false;
            TcpEndPoint endpoint = null;
            try
            {
                // A new socket replaces any earlier _socket, so Disconnect acts only on the latest
                // connection.
                _socket = new Socket(SocketType.Stream,ProtocolType.Tcp);

                _socket.BeginConnect(addressList, port, (ar2) =>
                {
                    // 接続の非同期応答完了
                    try
                    {
                        _socket.EndConnect(ar2);
                        LogWriter.Instance.Out("Connected", LogWriter.LogLevel.INFO);

                        // All handlers are attached to the endpoint before Init is called at the
                        // end of this block.
                        endpoint = new TcpEndPoint(_name, _socket, false);
                        // An endpoint error reports the message and, if the connection was
                        // announced, also reports its removal.
                        endpoint.OnError += (message) =>
                        {
                            // エラーハンドリング
                            if (OnError != null)
                            {
                                OnError(message);
                            }
                            // クライアントの削除
                            if (added && OnRemoveClient != null)
                            {
                                OnRemoveClient(endpoint);
                            }
                        };

                        // クライアントの登録
                        if (OnAddClient != null)
                        {
                            OnAddClient(endpoint);
                            // added is set only after OnAddClient returns; with no OnAddClient
                            // handler it stays false and no removal is ever reported.
                            added = true;
                        }

                        // 切断のハンドラ
                        endpoint.OnDisconnect += (endpoint2) =>
                        {
                            if (added && OnRemoveClient != null)
                            {
                                OnRemoveClient(endpoint);
                            }
                        };

                        // ソケットのオブジェクトでクライアント用エンドポイントを作成。
                        endpoint.Init();
                    }
                    catch (SocketException e)
                    {
                        // Failures after BeginConnect are reported here on the callback thread.
                        LogWriter.Instance.Out("TcpClient[" + _name + "] EndConnect SocketException " + e.Message);

                        if (OnError != null)
                        {
                            OnError(ResourceManager.Instance.GetString("TcpClient_NoNetwork"));
                        }
                        if (added && OnRemoveClient != null)
                        {
                            OnRemoveClient(endpoint);
                        }
                    }
                }, null);
            }
            catch (SocketException e)
            {
                LogWriter.Instance.Out("TcpClient[" + _name + "] BeginConnect SocketException" + e.Message);

                if (OnError != null)
                {
                    OnError(ResourceManager.Instance.GetString("TcpClient_NoNetwork"));
                }
                if (added && OnRemoveClient != null)
                {
                    OnRemoveClient(endpoint);
                }
            }
        }

        /// <summary>
        /// 切断
        /// </summary>
        public void Disconnect()
        {
            // Shutdown stops sending and receiving on the socket. The field is cleared only when
            // Shutdown succeeds, and an already disposed socket is ignored.
            if (_socket != null)
            {
                try
                {
                    _socket.Shutdown(SocketShutdown.Both);
                    _socket = null;
                }
                catch (SocketException e)
                {
                    LogWriter.Instance.Out("TcpClient[" + _name + "] EndConnect SocketException " + e.Message, LogWriter.LogLevel.WARNING);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
