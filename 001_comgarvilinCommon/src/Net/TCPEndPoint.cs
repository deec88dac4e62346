/*
 * Wraps one connected socket as an endpoint that reads continuously and writes asynchronously,
 * reporting through three delegates. Init posts a receive of up to 4096 bytes, and its callback
 * hands the bytes to OnReceive and then calls Init again, so reading repeats until the peer closes
 * or an error occurs. Send posts writes independently of that loop. Each failure path in the
 * receive and send code calls Destroy, which closes and clears the shared socket field. Those
 * paths check that field for null before touching the socket, and OnDisconnect tells owners the
 * endpoint is finished.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System;
using System.IO;
using System.Net.Sockets;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// Simple wrapper for TCP client and server endpoints.
    /// </summary>
    public class TcpEndPoint
    {
        // Callback definitions
        public delegate void ReceiveCallback(TcpEndPoint endpoint, byte[] buffer, int len);
        /// <summary>
        /// Receives localized text only; in Init it fires for connection-reset and timeout errors,
        /// after the endpoint has already been destroyed.
        /// </summary>
        public delegate void ErrorCallback(string message);
        public delegate void DisconnectCallback(TcpEndPoint endpoint);

        // Socket instance
        private Socket _socket;

        // Delegate for receiving data
        public ReceiveCallback OnReceive;

        // Delegate for errors
        public ErrorCallback OnError;

        // Delegate for disconnects
        public DisconnectCallback OnDisconnect;

        // Remoteside IP Address
        public string Address { get; set; }

        // Is this a server connection
        public bool IsServer { get; private set; }

        // Identifier for server disambiguation
        private string _name = "";
        /// <summary>
        /// _receiveLock guards beginning and ending receives, and _sendLock guards posting sends;
        /// Destroy and EndSend lock on the instance itself instead.
        /// </summary>
        private readonly object _receiveLock = new object();
        private readonly object _sendLock = new object();

        //******************************************
        // Construct/Destruct
        //******************************************
        /// <summary>
        /// Initialize the client endpoint.
        /// </summary>
        /// <param name="socket">Socket to use</param>
        public TcpEndPoint(string name, Socket socket, bool isServer)
        {
            _name = name;
            IsServer = isServer;
            _socket = socket;
            // The socket must already be connected, since its remote endpoint is read here; the
            // stored text includes the peer's address and port.
            Address = _socket.RemoteEndPoint.ToString();
            // Both timeouts are in milliseconds, so 30 seconds each.
            _socket.SendTimeout = 30000;
            _socket.ReceiveTimeout = 30000;
        }

        //******************************************
        // Methods
        //******************************************
        /// <summary>
        /// Receive data asynchronously.
        /// </summary>
        public void Init()
        {
            try
            {
                lock (_receiveLock)
                {
                    Socket socket = _socket;
                    if (socket == null) return;
                    // A new buffer is allocated on every call, so each OnReceive gets its own
                    // array, with only the first len bytes filled.
                    byte[] buffer = new byte[4096];
                    socket.BeginReceive(buffer, 0, 4096, 0, ar =>
                    {
                        try
                        {
                            int read = 0;
                            lock (_receiveLock)
                            {
                                Socket current = _socket;
                                if (current == null) return;
                                read = current.EndReceive(ar);
                            }
                            // Zero bytes read means the peer closed its side; the endpoint is torn
                            // down and no new receive is posted.
                            if (read <= 0)
                            {
                                LogWriter.Instance.Out("TcpEndPoint: Receive: Client disconnected");
                                Destroy();
                                return;
                            }
                            OnReceive?.Invoke(this, buffer, read);
                            // The next receive is posted only after OnReceive returns, so handlers
                            // run one at a time and a slow handler delays further reads.
                            Init();
                        }
                        catch (ObjectDisposedException)
                        {
                            LogWriter.Instance.Out("TcpEndPoint[" + _name + "] EndReceive ObjectDisposedException");
                            Destroy();
                        }
                        catch (SocketException se)
                        {
                            LogWriter.Instance.Out("TcpEndPoint[" + _name + "] EndReceive SocketException:" + se.Message);
                            Destroy();
                            // Any other socket error closes the endpoint with only the log entry
                            // and OnDisconnect to show for it.
                            if (se.ErrorCode == TcpServer.WSAECONNRESET || se.ErrorCode == TcpServer.WSAETIMEOUT)
                            {
                                if (OnError != null)
                                    OnError(ResourceManager.Instance.GetString("TcpClient_Disconnected"));
                            }
                        }
                    }, null);
                }
            }
            catch (ObjectDisposedException)
            {
                Destroy();
                LogWriter.Instance.Out("TcpEndPoint[" + _name + "] BeginReceive ObjectDisposedException");
            }
            catch (SocketException se)
            {
                LogWriter.Instance.Out("TcpEndPoint[" + _name + "] BeginReceive SocketException:" + se.Message);
                Destroy();
                if (se.ErrorCode == TcpServer.WSAECONNRESET || se.ErrorCode == TcpServer.WSAETIMEOUT)
                {
                    if (OnError != null)
                        OnError(ResourceManager.Instance.GetString("TcpClient_Disconnected"));
                }
            }
        }

        /// <summary>
        /// Destroy this endpoint.
        /// </summary>
        public void Destroy()
        {
            try
            {
                // Closing and nulling happen together under the instance lock, so concurrent
                // Destroy calls close the socket only once.
                lock (this)
                {
                    if (_socket != null)
                    {
                        LogWriter.Instance.Out("TcpEndPoint[" + _name + "] Close");
                        _socket.Close();
                        _socket = null;
                    }
                }
                // Raised outside the lock and on every call, even when the socket was already
                // cleared, so owners can see it more than once.
                OnDisconnect?.Invoke(this);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Send data over the socket.
        /// </summary>
        /// <param name="data">Array of data to send</param>
        /// <param name="len">Length of data to send</param>
        public void Send(byte[] data, int len)
        {
            try
            {
                lock (_sendLock)
                {
                    if (_socket == null) return;
                    // Sends len bytes starting at offset 0 of data; completion is handled in the
                    // callback, not awaited by the caller.
                    _socket.BeginSend(data, 0, len, 0, result =>
                    {
                        try
                        {
                            lock (this)
                            {
                                if (_socket != null)
                                    _socket.EndSend(result);
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            // Only logged; the endpoint is not destroyed from this branch.
                            LogWriter.Instance.Out("TcpEndPoint[" + _name + "] EndSend ObjectDisposedException");
                        }
                        catch (SocketException se)
                        {
                            LogWriter.Instance.Out("TcpEndPoint[" + _name + "] EndSend:" + se.Message);
                            Destroy();
                        }
                    }, null);
                }
            }
            catch (ObjectDisposedException)
            {
                // Unlike the SocketException path, a disposed socket here does not lead to
                // Destroy.
                LogWriter.Instance.Out("TcpEndPoint[" + _name + "] BeginSend ObjectDisposedException");
            }
            catch (SocketException e1)
            {
                LogWriter.Instance.Out("TcpEndPoint[" + _name + "] BeginSend:" + e1.Message);
                Destroy();
            }
        }
    }
}
