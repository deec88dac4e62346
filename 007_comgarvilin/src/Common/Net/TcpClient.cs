/*
 * Opens an outgoing TCP connection from a host name or IP literal and hands the connected socket
 * to a client-side TcpEndPoint. OnAddClient announces the endpoint before its receive loop starts,
 * and a shared added flag makes OnRemoveClient fire at most once whether the endpoint ends by
 * error or by disconnect. Connect and ConnectInternal are async void, so results arrive only
 * through the callbacks.
 */
namespace com.garvilin.Common.Net
{
using System;
using System.Net;
using System.Net.Sockets;
using com.garvilin.Common.Log;

public class TcpClient
{
    private Socket _socket;
    public delegate void ErrorCallback( TcpEndPoint.ErrorCode error );
    public ErrorCallback OnError;

    private string _name = "";

    public TcpClient( string name )
    {
        _name = name;
    }

    /* Connect */
    public delegate bool AddClientCallback( TcpEndPoint client );
    public AddClientCallback OnAddClient;
    public delegate void RemoveClientCallback( TcpEndPoint client );
    public RemoveClientCallback OnRemoveClient;

    public async void Connect( string ipaddress, int port ) {
        IPAddress ip = null;
        // An IP literal skips DNS; otherwise the name is resolved and every returned address is
        // tried by ConnectAsync.
        if( IPAddress.TryParse( ipaddress, out ip ) ) {
            ConnectInternal( new IPAddress[]{ ip }, port );
            return;
        }
        try {
        var entry = await Dns.GetHostEntryAsync( ipaddress );
        ConnectInternal( entry.AddressList, port );
        } catch ( SocketException e ) {
            LogWriter.Instance.Out( "TcpClient[" + _name + "] BeginGetHostEntry SocketException:" + e.HResult + ":" + e.Message, LogWriter.LogLevel.Info );
            // Failed resolution is reported as NoNetwork, distinct from the CantConnect reported
            // when connecting fails.
            if( OnError != null ) OnError( TcpEndPoint.ErrorCode.NoNetwork );
        }
    }

    private async void ConnectInternal( IPAddress[] addressList, int port ) {
        // Set after OnAddClient runs and cleared before OnRemoveClient, so removal is announced
        // once: after a zero-byte read Destroy fires OnDisconnect first, then the OnError handler
        // finds added already false.
        bool added = false;
        TcpEndPoint endpoint = null;

        try {
        _socket = new Socket( SocketType.Stream, ProtocolType.Tcp );
        await _socket.ConnectAsync( addressList, port );
        LogWriter.Instance.Out( "Connected", LogWriter.LogLevel.Trace );
        endpoint = new TcpEndPoint( _name, _socket, false );
        endpoint.OnError += ( TcpEndPoint.ErrorCode error ) => {
            if( OnError != null ) OnError( error );
            if( added && OnRemoveClient != null ) { added = false; OnRemoveClient( endpoint ); }
        };
        // The bool returned by OnAddClient is ignored here, so the endpoint counts as added
        // whenever a handler exists.
        if ( OnAddClient != null ) {
            OnAddClient( endpoint );
            added = true;
        }
        endpoint.OnDisconnect += ( TcpEndPoint endpoint2 ) => {
            if( added && OnRemoveClient != null ) { added = false; OnRemoveClient( endpoint ); }
        };
        // Init starts the receive loop only after both handlers are attached, so an early error or
        // disconnect still reaches them.
        endpoint.Init();
        } catch ( SocketException ec ) {
            LogWriter.Instance.Out( "TcpClient[" + _name + "] BeginConnect SocketException:" + ec.HResult + ":" + ec.Message, LogWriter.LogLevel.Info );
            if( OnError != null ) OnError( TcpEndPoint.ErrorCode.CantConnect );
            if( added && OnRemoveClient != null ) OnRemoveClient( endpoint );
        } catch ( ObjectDisposedException ) {
            LogWriter.Instance.Out( "TcpClient[" + _name + "] BeginConnect ObjectDisposedException", LogWriter.LogLevel.Debug );
        }
    }

    /// <summary>
    /// The endpoint made in ConnectInternal uses this same socket object, so shutting it down and
    /// disposing it here also ends that endpoint's traffic.
    /// </summary>
    public void Disconnect() {
        if ( _socket != null ) {
            try {
                _socket.Shutdown( SocketShutdown.Both );
            } catch ( SocketException se ) {
                LogWriter.Instance.Out( "TcpClient[" + _name + "] EndConnect SocketException:" + se.HResult + ":" + se.Message, LogWriter.LogLevel.Info );
            } catch( ObjectDisposedException ) { /* intentional */ }
            _socket.Dispose();
            _socket = null;
        }
    }
}

}
