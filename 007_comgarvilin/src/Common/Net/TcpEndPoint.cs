/*
 * Wraps one connected socket, reads from it in a loop and sends to it, reporting data, errors and
 * closure through delegates. Init must be called after the callbacks are attached; each chunk read
 * goes to OnReceive under a lock, and the loop stops on a zero-byte read, a closed socket or a
 * socket exception. Destroy is the single close path: it nulls the shared socket field so the loop
 * and Send see the closure, and it fires OnDisconnect only the first time.
 */
namespace com.garvilin.Common.Net
{
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using com.garvilin.Common.Log;

public class TcpEndPoint
{
    private Socket _socket; // non-thread safe

    public delegate void ReceiveCallback( TcpEndPoint endpoint, byte[] buffer, int len );
    public ReceiveCallback OnReceive;
    public delegate void ErrorCallback( ErrorCode error );
    public ErrorCallback OnError;
    public delegate void DisconnectCallback( TcpEndPoint endpoint );
    public DisconnectCallback OnDisconnect;

    public string Address { get; set; }
    public bool IsServer { get; private set; }

    private string _name = "";
    private object _receiveLock = new object();
    private object _sendLock = new object();
	
    /// <summary>
    /// Reads RemoteEndPoint at once, so the socket must already be connected; send and receive
    /// timeouts are set to 30000 ms.
    /// </summary>
    public TcpEndPoint( string name, Socket socket, bool isServer ) {
        _name = name;
        IsServer = isServer;
        _socket = socket;
        Address = _socket.RemoteEndPoint.ToString();
        _socket.SendTimeout = 30000;
        _socket.ReceiveTimeout = 30000;
    }

    /* Connected */
    public async void Init() {
      try {
        if ( _socket != null ) {
        for(;;) {
            // A local copy keeps the check and the receive on the same object even if Destroy
            // nulls the field from another thread.
            var socket = _socket;
            if ( socket == null ) {
                LogWriter.Instance.Out( "TcpEndPoint: Receive: Client disconnected", LogWriter.LogLevel.Trace );
                Destroy();
                if ( OnError != null ) OnError( ErrorCode.Disconnected );
                return;
            }
            // A new 4096-byte buffer per read means a handler that keeps the array does not see it
            // overwritten by the next read; only the first read bytes are valid, so a 100-byte
            // read leaves the rest zero.
            var buf = new byte[4096];
            var seg = new ArraySegment<byte>( buf, 0, 4096 );
            int read = await socket.ReceiveAsync( seg, SocketFlags.None );
            // A zero-byte read means the peer closed its side; Destroy runs first, so OnDisconnect
            // precedes OnError with Disconnected.
            if ( read <= 0 ) {
                // semi error occurred or socket disconnected ?
                LogWriter.Instance.Out( "TcpEndPoint: Receive: Client disconnected", LogWriter.LogLevel.Trace );
                Destroy();
                if ( OnError != null ) OnError( ErrorCode.Disconnected );
                return;
            }
            // The lock keeps OnReceive calls on this endpoint from overlapping, and catching
            // handler exceptions keeps one bad chunk from ending the loop.
            lock ( _receiveLock ) {
                try {
                    if ( OnReceive != null ) OnReceive( this, buf, read );
                } catch ( Exception e ) {
                    // a bad frame or a failing handler drops only what it was handling
                    LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] Receive: " + e, LogWriter.LogLevel.Error );
                }
            }
        }
        }
      } catch ( ObjectDisposedException ) {
        // Ending by disposal or cancellation still runs Destroy, but neither path raises OnError.
        Destroy();
        LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] BeginReceive ObjectDisposedException", LogWriter.LogLevel.Debug );
      } catch ( OperationCanceledException ) {
        Destroy();
        LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] Timeout", LogWriter.LogLevel.Info );
      } catch ( SocketException e ) {
        LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] BeginReceive SocketException:" + e.HResult + ":" + e.Message, LogWriter.LogLevel.Info );
        Destroy();
        if ( OnError != null ) OnError( ErrorCode.CantConnect );
      }
    }

    /// <summary>
    /// Only the call that finds a socket closes it and raises OnDisconnect, so repeated calls do
    /// nothing more; OnDisconnect runs after the lock is released, so its handlers do not run while
    /// holding it.
    /// </summary>
    public void Destroy() {
      try {
        bool closed = false;
        lock ( this ) {
        if( _socket != null ) {
            closed = true;
            LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] Close", LogWriter.LogLevel.Trace );
            try {
            // Shutdown errors are logged and ignored so Close and the null assignment still run.
            _socket.Shutdown( SocketShutdown.Both );
            } catch ( SocketException ) {
                LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] Destroy SocketException", LogWriter.LogLevel.Debug );
            } catch( ObjectDisposedException ) { /* intentional */ }
            _socket.Close();
            _socket = null;
        }
        }
        if ( closed && OnDisconnect != null ) OnDisconnect( this );
      } catch ( IOException ) { /* intentional */ }
    }

    /// <summary>
    /// Fire-and-forget: callers get no completion or error. The first len bytes of data are sent,
    /// and a SocketException tears the endpoint down through Destroy.
    /// </summary>
    public async void Send( byte[] data, int len ) {
      try {
        var socket = _socket;
        if ( socket == null ) return;
        var seg = new ArraySegment<byte>( data, 0, len );
        await socket.SendAsync( seg, SocketFlags.None );
      } catch ( ObjectDisposedException ) {
        LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] BeginSend ObjectDisposedException", LogWriter.LogLevel.Debug );
      } catch ( SocketException se ) {
        LogWriter.Instance.Out( "TcpEndPoint[" + _name + "] BeginSend:" + se.Message, LogWriter.LogLevel.Info );
        Destroy();
      }
    }

    /* definition */
    public enum ErrorCode
    {
        /// <summary>
        /// NoError is 0, the value TcpServer.Start compares against to detect failure.
        /// </summary>
        NoError = 0,
        NotAllowed = 1,
        CantHost = 2,
        CantConnect = 3,
        NoNetwork = 4,
        NetworkUsed = 5,
        Disconnected = 6,
    }
}

}
