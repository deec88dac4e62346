/*
 * Frames peer-to-peer messages on a byte stream and maps message type codes to factories that
 * build typed message objects. Each frame is two bytes of payload length, high byte first, then
 * one type byte, then the payload. P2PMessageBuilder.Input buffers arriving bytes across calls and
 * decodes every complete frame, while Output wraps one message for sending. The factory registry
 * is static and shared by all builders, so types must be registered before their frames arrive.
 * Each message writes an optional PlayerID prefix and then its own fields, and reading must follow
 * the same order.
 */
namespace com.garvilin.Common.Net
{
using System;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.IO;
using com.garvilin.Common.Util;
using com.garvilin.Common.IO;

public class P2PMessageBuilder
{
    public static void ClearFactory() { _factory.Clear(); }
    /// <summary>
    /// Registering a type code again replaces the earlier factory instead of throwing on the
    /// duplicate key.
    /// </summary>
    public static void AddFactory( int messageType, P2PMessageFactory factory ) {
        if( _factory.ContainsKey( messageType ) ) _factory.Remove( messageType );
        _factory.Add( messageType, factory );
    }
    /// <summary>
    /// Uses the dictionary indexer, so an unregistered type throws KeyNotFoundException; Input uses
    /// TryGetValue instead.
    /// </summary>
    public static P2PMessageFactory GetFactory( int messageType ) {
        return _factory[messageType];
    }
    /// <summary>
    /// Static, so every builder decodes with the same set of factories.
    /// </summary>
    public static Dictionary<int, P2PMessageFactory> _factory = new Dictionary<int, P2PMessageFactory>();

    public P2PMessageBuilder() {}

    /// <summary>
    /// Holds bytes received but not yet consumed as a full frame, so partial frames survive between
    /// Input calls.
    /// </summary>
    private Queue<byte> _data = new Queue<byte>();
    /// <summary>
    /// Payload length of the frame being assembled, or -1 while its length header has not been read
    /// yet.
    /// </summary>
    private int _size = -1;

    /* receive time only */
    public List<P2PMessage> Input( byte[] data, int len ) {
        // Returns every message completed by this chunk, which may be none; a frame split over
        // several calls is finished on a later call because _data and _size persist.
        List<P2PMessage> list = new List<P2PMessage>();
        // Locking the queue serializes concurrent Input calls on one builder, so two callers
        // cannot interleave header and payload reads.
        lock( _data ) {
            /* add inflow dat */
            for ( int i = 0; i < len; ++i ) _data.Enqueue( data[i] );

            // Decodes frames until the buffered bytes no longer hold a complete one.
            for( ;; ) {
                if( _size < 0 ) {
                    /* maybe 2 bytes message size, 1st message type */
                    if( _data.Count() <= 2 ) break;
                    // The header is read only once more than two bytes are buffered, so the type
                    // byte has also arrived; bytes 0x01 0x2C give _size 256 + 44 = 300.
                    _size = _data.Dequeue() << 8;
                    _size += _data.Dequeue();
                }
                // The frame is complete only when the type byte plus all _size payload bytes are
                // queued, so with _size 300 this waits for at least 301 bytes.
                if( _data.Count() <= _size ) break;

                // The type byte is taken before the payload, matching the order Output writes
                // them.
                int msg = _data.Dequeue();
                byte[] b = new byte[_size];
                for ( int i = 0; i < _size; i++ ) b[i] = _data.Dequeue();

                P2PMessageFactory factory;
                // An unregistered type still has its payload dequeued, so the stream stays aligned
                // on the next frame while that message is dropped without notice.
                if( !_factory.TryGetValue( msg, out factory ) ) {
                    /* unknown message type: skip its payload */
                    _size = -1;
                    continue;
                }

                P2PMessage message = factory.Create();
                message.FromBinary( b, _size );
                // Resetting _size makes the next pass read a fresh length header.
                _size = -1;

                list.Add( message );
            }
        }
        return list;
    }
    /* send time only */
    public byte[] Output( P2PMessage message ) {
        // Builds the frame Input expects: a 300-byte payload yields 0x01, 0x2C, the type byte,
        // then the 300 payload bytes. The length is written as two bytes and the type as one, so
        // only the low 8 bits of GetMessageType are sent.
        byte[] b = message.ToBinary();
        byte[] outb = new byte[b.Length + 3];
        outb[0] = (byte)(b.Length >> 8);
        outb[1] = (byte)b.Length;
        outb[2] = (byte)message.GetMessageType();
        b.CopyTo( outb, 3 );
        return outb;
    }
}
public class P2PMessage
{
    /// <summary>
    /// Subclasses return their type code; Output sends it as the frame's type byte and Input uses
    /// it to pick a factory.
    /// </summary>
    public virtual int GetMessageType() { return -1; } // virtual
    public string PlayerID { get; set; }

        /// <summary>
        /// Writes the PlayerID prefix, then the subclass fields. Add-player and remove-player
        /// messages always carry PlayerID; other types carry it only when ApplicationVersion
        /// enables it, so both peers must agree on that setting.
        /// </summary>
        public byte[] ToBinary() { // non virtual
        using ( MemoryStream stream = new MemoryStream() ) {
        BinaryWriter writer = new BinaryWriter( stream );
        if( ApplicationVersion.Instance.P2PMessagePlayerID()
            || this is P2PMessageAddPlayer || this is P2PMessageRemovePlayer ) {
            StreamHelper.PutString( writer, PlayerID );
        }
        ToBinary( writer );
        return stream.ToArray();
        }
    }
    protected virtual void ToBinary( BinaryWriter writer ) { } // virtual
    /// <summary>
    /// Mirrors ToBinary with the same PlayerID condition. len is the whole payload length including
    /// the prefix and is passed on unchanged, so subclasses compare it with a stream position
    /// measured from the payload start.
    /// </summary>
    public void FromBinary( byte[] data, int len ) { // non virtual
        using ( MemoryStream stream = new MemoryStream( data, 0, len ) ) {
        BinaryReader reader = new BinaryReader( stream );
        if( ApplicationVersion.Instance.P2PMessagePlayerID()
            || this is P2PMessageAddPlayer || this is P2PMessageRemovePlayer ) {
            PlayerID = StreamHelper.GetString( reader );
        }
        FromBinary( reader, len );
        }
    }
    protected virtual void FromBinary( BinaryReader reader, int len ) { } // virtual
}

public class P2PMessageAddPlayerFactory : P2PMessageFactory
{
    public P2PMessage Create() { return new P2PMessageAddPlayer(); }
}

public class P2PMessageAddPlayer : P2PMessage
{
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1804:RemoveUnusedLocals")]
public const int MessageType = 0x01;

public override int GetMessageType() { return MessageType; }

public const int TypePlayer = 0;
public const int TypeGallery = 1;

public int    PlayerType { get; set; }
public string PlayerName { get; set; }
public Primitive.Color PlayerColor { get; set; }
public int    Version { get; set; }
public string Platform  { get; set; }

public string Host { get; set; }

/// <summary>
/// FromBinary reads these fields in the same order and treats every field after the name as
/// optional, so a field added anywhere but the end would misalign shorter payloads.
/// </summary>
protected override void ToBinary( BinaryWriter writer ) {
  StreamHelper.PutString( writer, PlayerName );
  StreamHelper.PutString( writer, PlayerColor.ToString() );
  StreamHelper.PutInt( writer, Version );
  StreamHelper.PutString( writer, Host );
  StreamHelper.PutInt( writer, PlayerType );
  StreamHelper.PutString( writer, Platform );
}
protected override void FromBinary( BinaryReader reader, int len ) {
  PlayerName = StreamHelper.GetString( reader );
  string color = "000000";
  // Each later field is read only while payload bytes remain, so a shorter payload still decodes;
  // a missing color becomes "000000" and a missing version 0, while missing Host, PlayerType and
  // Platform keep their current values.
  if( len > reader.BaseStream.Position ) {
      color = StreamHelper.GetString( reader );
  }
  PlayerColor = new Primitive.Color( color );

  int version = 0;
  if( len > reader.BaseStream.Position ) {
      version = StreamHelper.GetInt( reader );
  }
  Version = version;

  if( len > reader.BaseStream.Position ) {
      Host = StreamHelper.GetString( reader );
  }

  if( len > reader.BaseStream.Position ) {
    PlayerType = StreamHelper.GetInt( reader );
  }

  if( len > reader.BaseStream.Position ) {
    Platform = StreamHelper.GetString( reader );
  }
}
public override string ToString() {
  return string.Format( "AddPlayer:PlayerID[{0}]:Type[{1}]:Name[{2}]:Version[{3}]:Platform[{4}]", PlayerID, PlayerType, PlayerName, Version, Platform );
}
}

public class P2PMessageRemovePlayerFactory : P2PMessageFactory
{
    public P2PMessage Create() { return new P2PMessageRemovePlayer(); }
}

public class P2PMessageRemovePlayer : P2PMessage
{
#pragma warning disable 414
public const int MessageType = 0x02;
public override int GetMessageType() { return MessageType; }
#pragma warning restore 414

/// <summary>
/// The body is empty; the PlayerID prefix written by the base class is the whole payload.
/// </summary>
protected override void ToBinary( BinaryWriter writer ) {
}
protected override void FromBinary( BinaryReader reader, int len ) {
}
public override string ToString() {
    return "RemovePlayer:PlayerID["+PlayerID+"]";
}
}

public class P2PMessageCommandFactory : P2PMessageFactory
{
    public P2PMessage Create() { return new P2PMessageCommand(); }
}

public class P2PMessageCommand : P2PMessage
{
public const int MessageType = 0xfe;
public override int GetMessageType() { return MessageType; }

public string Command { get; set; }
public string Message { get; set; }
/// <summary>
/// Starts with an empty PlayerID rather than null, so the prefix has a value when
/// ApplicationVersion enables it.
/// </summary>
public P2PMessageCommand() : base() { PlayerID = ""; }
protected override void ToBinary( BinaryWriter writer ) {
  StreamHelper.PutString( writer, Command );
  StreamHelper.PutString( writer, Message );
}
protected override void FromBinary( BinaryReader reader, int len ) {
  Command = StreamHelper.GetString( reader );
  Message = StreamHelper.GetString( reader );
}
public override string ToString() {
    return "Command:PlayerID["+PlayerID+"]:Command["+Command+"]";
}
}

public class P2PMessageErrorFactory : P2PMessageFactory
{
    public P2PMessage Create() { return new P2PMessageError(); }
}

public class P2PMessageError : P2PMessage
{
public const int MessageType = 0xff;
public override int GetMessageType() { return MessageType; }

public string Message { get; set; }
public string Destination { get; set; }
protected override void ToBinary( BinaryWriter writer ) {
  StreamHelper.PutString( writer, Message );
  // A null Destination is sent as an empty string.
  StreamHelper.PutString( writer, Destination ?? "" );
}
protected override void FromBinary( BinaryReader reader, int len ) {
  Message = StreamHelper.GetString( reader );
  // Destination is read only when ApplicationVersion enables PlayerIDs; otherwise any trailing
  // bytes are left unread and Destination stays null.
  if( ApplicationVersion.Instance.P2PMessagePlayerID() ) {
      Destination = StreamHelper.GetString( reader );
  }
}
public override string ToString() {
    return "Error:PlayerID["+PlayerID+"]:Message["+Message+"]";
}
}

}
