/*
 * Accepts TCP clients on one port over both IPv6 and IPv4, wrapping each accepted socket in a
 * TcpEndPoint and tracking it until it disconnects. Start opens a listener per address family, and
 * each successful listener runs a chain of accept callbacks. In that chain, every accepted
 * connection is registered, announced through OnAddClient and set reading before the next accept
 * is posted. An endpoint's OnDisconnect removes it from the shared list, which is guarded by the
 * instance lock, and Shutdown destroys all endpoints before stopping the listeners.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace com.garvilin.Common.Net
{
    public class TcpServer
    {
        /// <summary>
        /// Winsock error numbers compared against SocketException.ErrorCode; TcpEndPoint uses the
        /// reset and timeout values too.
        /// </summary>
        public static readonly int WSAEACCES = 10013;
        public static readonly int WSAEADDRINUSE = 10048;
        public static readonly int WSAECONNRESET = 10054;
        public static readonly int WSAETIMEOUT = 10060;

        // Callback definitions
        public delegate void AddClientCallback(TcpEndPoint client);

        public delegate void RemoveClientCallback(TcpEndPoint client);

        public delegate void ErrorCallback(string message);

        // Identifier for server disambiguation
        private string _name = "";
        /// <summary>
        /// Holds only listeners that started successfully.
        /// </summary>
        private List<TcpListener> _serverListeners;

        /// <summary>
        /// Accept callbacks and disconnect handlers add and remove entries under the instance lock.
        /// </summary>
        private List<TcpEndPoint> _endpoints;

        // Delegates for connects and disconnects
        public AddClientCallback OnAddClient;
        public RemoveClientCallback OnRemoveClient;
        public ErrorCallback OnError;

        //******************************************
        // Constructor
        //******************************************
        public TcpServer(string name)
        {
            _name = name;
        }

        //******************************************
        // Methods
        //******************************************
        /// <summary>
        /// Start the server.
        /// </summary>
        /// <param name="port">Listen port of the server</param>
        public void Start(int port)
        {
            // Start replaces both lists, so Shutdown reaches only the listeners and endpoints
            // created by the latest Start.
            _serverListeners = new List<TcpListener>();
            _endpoints = new List<TcpEndPoint>();
            Create(IPAddress.IPv6Any, port);
            // Each address family is created independently; if one fails to bind, OnError fires
            // and the other can still listen.
            Create(IPAddress.Any, port);
        }

        private void Create(IPAddress ipaddress, int port)
        {
            LogWriter.Instance.Out("TcpServer: Start");
            TcpListener listener = new TcpListener(ipaddress, port);
            try
            {
                listener.Start();
            }
            catch (SocketException se)
            {
                // Address-in-use and access-denied failures get a message naming the port; any
                // other failure gets a generic network message.
                if (se.ErrorCode == WSAEADDRINUSE || se.ErrorCode == WSAEACCES)
                {
                    LogWriter.Instance.Out("TcpServer: Start: Socket in use.", LogWriter.LogLevel.Error);
                    if (OnError != null)
                        OnError(string.Format(ResourceManager.Instance.GetString("TcpServer_AddressUse"), port));
                    return;
                }
                LogWriter.Instance.Out("TcpServer: Start: " + se.Message, LogWriter.LogLevel.Error);
                if (OnError != null)
                    OnError(ResourceManager.Instance.GetString("TcpServer_Network"));
                return;
            }
            _serverListeners.Add(listener);
            Accept(listener);
        }

        /// <summary>
        /// Shutdown the current server session.
        /// </summary>
        public void Shutdown()
        {
            var remove = new List<TcpEndPoint>();
            if (_endpoints != null)
            {
                lock (this)
                {
                    // A copy is taken because each Destroy raises OnDisconnect, whose handler
                    // removes the endpoint from _endpoints while the loop would be walking it.
                    remove.AddRange(_endpoints);
                }
                foreach (var list in remove)
                {
                    list.Destroy();
                }
                _endpoints.Clear();
            }

            if (_serverListeners != null)
            {
                var currentListeners = new List<TcpListener>();
                currentListeners.AddRange(_serverListeners);
                foreach (var listener in currentListeners)
                {
                    LogWriter.Instance.Out("TcpServer[" + _name + "] Stop");
                    listener.Stop();
                }
                _serverListeners.Clear();
            }
            LogWriter.Instance.Out("TcpServer: Shutdown");
        }

        /// <summary>
        /// Begin accepting clients.
        /// </summary>
        /// <param name="listener">TCP listener object</param>
        private void Accept(TcpListener listener)
        {
            // Captured per Accept call, so it belongs to the one connection this callback accepts;
            // it stays false when no OnAddClient handler is attached, and then OnRemoveClient is
            // never raised for that endpoint.
            bool added = false;
            try
            {
                listener.BeginAcceptSocket(ar =>
                {
                    try
                    {
                        var socket = listener.EndAcceptSocket(ar);
                        var endpoint = new TcpEndPoint(_name, socket, true);
                        lock (this)
                        {
                            _endpoints.Add(endpoint);
                        }
                        // Subscribed before Init, so a disconnect during the first receive still
                        // removes the endpoint from the list.
                        endpoint.OnDisconnect += delegate (TcpEndPoint e)
                        {
                            lock (this)
                            {
                                _endpoints.Remove(endpoint);
                            }
                            if (added)
                                OnRemoveClient?.Invoke(endpoint);
                        };
                        if (OnAddClient != null)
                        {
                            OnAddClient.Invoke(endpoint);
                            added = true;
                        }
                        // Reading starts only after OnAddClient, so a handler can attach OnReceive
                        // before any data arrives.
                        endpoint.Init();
                        // The accept for the next client is posted only after this one is set up.
                        // Any exception above other than a connection reset ends accepting on this listener.
                        Accept(listener);
                    }
                    catch (ObjectDisposedException)
                    {
                        // Only logged; no further accept is posted, so the chain for this listener
                        // ends.
                        LogWriter.Instance.Out("TcpServer[" + _name + "] EndAcceptSocket ObjectDisposedException");
                    }
                    catch (SocketException ex)
                    {
                        LogWriter.Instance.Out("TcpServer[" + _name + "] EndAcceptSocket SocketException" + ex.Message);
                        if (OnError != null)
                            OnError(ResourceManager.Instance.GetString("TcpServer_Network"));
                        if (ex.ErrorCode == WSAECONNRESET)
                            Accept(listener);
                    }
                }, null);
            }
            catch (SocketException ex)
            {
                // Accepting on this listener stops without a retry.
                LogWriter.Instance.Out("TcpServer[" + _name + "] BeginAcceptSocket SocketException:" + ex.Message);
                if (OnError != null)
                    OnError(ResourceManager.Instance.GetString("TcpServer_Network"));
            }
        }
    }
}
