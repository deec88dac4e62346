/*
 * Listens on one port over IPv6 and IPv4, accepts connections in a repeating async loop per
 * listener and wraps each as a server-side TcpEndPoint. OnAddClient decides admission: an admitted
 * endpoint starts its receive loop, a rejected one is closed after a one-second delay. Accepted
 * endpoints are tracked under lock(this) so Shutdown can close them all, and OnRemoveClient fires
 * only for endpoints that were admitted.
 */
namespace com.garvilin.Common.Net
{
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using com.garvilin.Common.Log;

public class TcpServer
{
    private List<TcpListener> _serverListeners;
    /// <summary>
    /// Endpoints accepted and not yet disconnected, including rejected ones during their one-second
    /// delay; guarded by lock(this).
    /// </summary>
    private List<TcpEndPoint> _endpoints;

    public delegate bool AddClientCallback( TcpEndPoint client );
    public AddClientCallback OnAddClient;
    public delegate void RemoveClientCallback( TcpEndPoint client );
    public RemoveClientCallback OnRemoveClient;
    public delegate void ErrorCallback( TcpEndPoint.ErrorCode error );
    public ErrorCallback OnError;

    private string _name = "";
    public TcpServer( string name ) {
        _name = name;
    }

    public static readonly int WSAEACCES = 10013;
    public static readonly int WSAEADDRINUSE = 10048;
    public static readonly int WSAECONNRESET = 10054;
    public static readonly int WSAETIMEOUT = 10060;

    public void Start( int port ) {
        _serverListeners = new List<TcpListener>();
        _endpoints = new List<TcpEndPoint>();

        // dual stack enables ipv6 listen also ipv4,
        // but that isn't work a little earlier version.
        TcpEndPoint.ErrorCode errorV6 = Create( IPAddress.IPv6Any, port );
        TcpEndPoint.ErrorCode errorV4 = Create( IPAddress.Any, port );
        // Start counts as failed only when both listeners fail; if one succeeds, its accept loop
        // serves the port and no error is reported. When both fail, OnError receives the IPv6
        // code.
        if ( errorV6 != 0 && errorV4 != 0 ) {
            if ( errorV6 != 0 ) { if ( OnError != null ) OnError( errorV6 ); return; }
            if ( errorV4 != 0 ) { if ( OnError != null ) OnError( errorV4 ); return; }
        }
    }

    /// <summary>
    /// Maps listener start failures to error codes: address in use gives NetworkUsed, access denied
    /// gives NotAllowed, anything else CantHost. A started listener is recorded and its accept loop
    /// begins at once.
    /// </summary>
    private TcpEndPoint.ErrorCode Create( IPAddress ipaddress, int port ) {
        LogWriter.Instance.Out( "TcpServer: Start", LogWriter.LogLevel.Debug );
        TcpListener listen = new TcpListener( ipaddress, port );
        try {
            listen.Start();
        } catch ( SocketException se ) {
            if ( se.SocketErrorCode == SocketError.AddressAlreadyInUse ) {
                LogWriter.Instance.Out( "TcpServer: Start: Socket in use.", LogWriter.LogLevel.Info );
                return TcpEndPoint.ErrorCode.NetworkUsed;
            }
            if ( se.SocketErrorCode == SocketError.AccessDenied ) {
                LogWriter.Instance.Out( "TcpServer: Start: Access Denied.", LogWriter.LogLevel.Info );
                return TcpEndPoint.ErrorCode.NotAllowed;
            }
            LogWriter.Instance.Out( "TcpServer: Start: " + se.Message, LogWriter.LogLevel.Info );
            return TcpEndPoint.ErrorCode.CantHost;
        }
        _serverListeners.Add( listen );
        Accept( listen );
        return TcpEndPoint.ErrorCode.NoError;
    }

    /// <summary>
    /// Copies the list under the lock because Destroy raises OnDisconnect, whose handler removes
    /// the endpoint from _endpoints; iterating the live list would change it during enumeration.
    /// </summary>
    public void Shutdown() {
        if ( _endpoints != null ) {
            List<TcpEndPoint> endpoints = new List<TcpEndPoint>();
            lock ( this ) endpoints.AddRange( _endpoints );
            foreach( TcpEndPoint e in endpoints ) {
                e.Destroy();
            }
            _endpoints.Clear();
        }
        if ( _serverListeners != null ) {
            List<TcpListener> listeners = new List<TcpListener>();
            listeners.AddRange( _serverListeners );
            foreach( TcpListener l in listeners ) {
                LogWriter.Instance.Out( "TcpServer[" + _name + "] Stop", LogWriter.LogLevel.Debug );
                // Stopping a listener ends its pending accept, which finishes that listener's loop
                // through Accept's exception handling.
                l.Stop();
            }
            _serverListeners.Clear();
        }
        LogWriter.Instance.Out( "TcpServer: Shutdown", LogWriter.LogLevel.Debug );
    }

    /// <summary>
    /// Handles one connection, then calls itself to await the next, so a listener accepts one
    /// socket at a time and a rejected client delays the next accept by the one-second wait.
    /// </summary>
    private async void Accept( TcpListener listener ) {
        TcpEndPoint endpoint;
        bool added = false;
        try {
        Socket client = await listener.AcceptSocketAsync();
        endpoint = new TcpEndPoint( _name, client, true );
        // Tracked before OnAddClient runs, so Shutdown can close the endpoint even while admission
        // is pending.
        lock ( this ) _endpoints.Add( endpoint );
        endpoint.OnDisconnect += ( TcpEndPoint endpoint2 ) => {
            lock ( this ) _endpoints.Remove( endpoint );
            // Only admitted endpoints are announced as removed, matching the added flag set from
            // OnAddClient's result.
            if( added && OnRemoveClient != null ) OnRemoveClient( endpoint );
        };
        if ( OnAddClient != null ) {
            if( OnAddClient( endpoint ) ) added = true;
        }
        if ( added ) {
            endpoint.Init();
        } else {
            // A rejected client's socket stays open for one second before Destroy closes it; its
            // receive loop never starts, so nothing is read in that time.
            await System.Threading.Tasks.Task.Delay( 1000 );
            endpoint.Destroy();
        }
        Accept( listener );
        } catch ( ObjectDisposedException ) {
            LogWriter.Instance.Out( "TcpServer[" + _name + "] EndAcceptSocket ObjectDisposedException", LogWriter.LogLevel.Debug );
        } catch ( SocketException ec ) {
            LogWriter.Instance.Out( "TcpServer[" + _name + "] EndAcceptSocket SocketException" + ec.Message, LogWriter.LogLevel.Info );
            // A reset from a client that dropped before being accepted restarts the loop; any
            // other socket error reports CantHost and stops accepting on this listener.
            if ( ec.SocketErrorCode == SocketError.ConnectionReset ) { Accept( listener ); return; }
            if( OnError != null ) OnError( TcpEndPoint.ErrorCode.CantHost );
        }
    }
}

}
