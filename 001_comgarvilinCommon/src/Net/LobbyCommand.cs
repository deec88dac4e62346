/*
 * Defines the lobby protocol messages. Each command has a fixed type name and an ordered list of
 * string fields: FromCommands fills the properties from that list by position, and ToCommands
 * writes them back in the same order. Decoding throws an exception with the localized
 * Lobby_ProtocolError text when fewer fields arrive than the command needs; extra fields are
 * ignored. Each factory creates only an empty instance, so a decoder can choose the factory by
 * type name and then call FromCommands. Constructors set every string property to empty, so none
 * is null before decoding or encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
  public abstract class LobbyCommand
  {
    // コマンド名
    public abstract string GetMessageType();

    // コマンドのデコード
    public abstract void FromCommands(List<string> commands);

    // コマンドのエンコード
    public abstract List<string> ToCommands();
  }

  // connected
  public class LobbyCommandConnectedFactory : LobbyCommandFactory
  {
    /// <summary>
    /// LobbyCommandBuilder registers this factory under "connected" and calls Create for each
    /// incoming message of that type, so every message gets a fresh object.
    /// </summary>
    public LobbyCommand Create()
    {
      return new LobbyCommandConnected();
    }
  }

  /// <summary>
  /// Carries no fields: it encodes to an empty list and ignores whatever list is passed to
  /// FromCommands.
  /// </summary>
  public class LobbyCommandConnected : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "connected";
    }

    public override void FromCommands(List<string> commands)
    {
    }

    public override List<string> ToCommands()
    {
      return new List<string>();
    }
  }

  // disconnected
  public class LobbyCommandDisconnectedFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandDisconnected();
    }
  }

  public class LobbyCommandDisconnected : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "disconnected";
    }

    public override void FromCommands(List<string> commands)
    {
    }

    public override List<string> ToCommands()
    {
      return new List<string>();
    }

  }

  // system
  public class LobbyCommandSystemFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandSystem();
    }
  }

  /// <summary>
  /// Holds one text field; FromCommands needs at least one entry and takes the first.
  /// </summary>
  public class LobbyCommandSystem : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "system";
    }

    public string Message
    {
      get; set;
    }

    public LobbyCommandSystem()
    {
      Message = "";
    }

    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 1)
      {
        // An empty list fails here; the builder passes one when a message declares a field count
        // of 0.
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      Message = commands[0];
    }

    public override List<string> ToCommands()
    {
      // Always one entry, so the builder frames a system message as the type line, the count 1 and
      // the text.
      return new List<string>(new[] { Message });
    }
  }

  // error
  public class LobbyCommandErrorFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandError();
    }
  }

  /// <summary>
  /// Uses the same single-field layout as the system command, under the type name "error".
  /// </summary>
  public class LobbyCommandError : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "error";
    }

    public string Message
    {
      get; set;
    }

    public LobbyCommandError()
    {
      Message = "";
    }

    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 1)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      Message = commands[0];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { Message });
    }
  }

  // createuser
  public class LobbyCommandCreateUserFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandCreateUser();
    }
  }

  /// <summary>
  /// Field order is App, Name, Password, Link, and all four are required on decode.
  /// </summary>
  public class LobbyCommandCreateUser : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "createuser";
    }

    public string App
    {
      get; set;
    }

    public string Name
    {
      get; set;
    }

    public string Password
    {
      get; set;
    }

    public string Link
    {
      get; set;
    }

    public LobbyCommandCreateUser()
    {
      App = "";
      Name = "";
      Password = "";
      Link = "";
    }

    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 4)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      App = commands[0];
      // Tabs in the name become four spaces, so "a\tb" decodes as "a    b". ToCommands sends the
      // name as stored and does not turn the spaces back into tabs.
      Name = commands[1].Replace("\t", "    ");
      Password = commands[2];
      Link = commands[3];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { App, Name, Password, Link });
    }
  }

  // deleteuser
  public class LobbyCommandDeleteUserFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandDeleteUser();
    }
  }

  public class LobbyCommandDeleteUser : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "deleteuser";
    }

    public string App
    {
      get; set;
    }

    public string Name
    {
      get; set;
    }

    public string Password
    {
      get; set;
    }

    public LobbyCommandDeleteUser()
    {
      App = "";
      Name = "";
      Password = "";
    }

    /// <summary>
    /// Reads App, Name and Password in that order and, like createuser, widens tabs only in the
    /// name.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 3)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      App = commands[0];
      Name = commands[1].Replace("\t", "    ");
      Password = commands[2];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { App, Name, Password });
    }
  }

  // join
  public class LobbyCommandJoinFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandJoin();
    }
  }

  public class LobbyCommandJoin : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "join";
    }

    public string Version
    {
      get; set;
    }

    public string AppVersion
    {
      get; set;
    }

    public string AppName
    {
      get; set;
    }

    public string MemberName
    {
      get; set;
    }

    public string Password
    {
      get; set;
    }

    public Color Color
    {
      get; set;
    }

    public string Status
    {
      get; set;
    }

    public string Info
    {
      get; set;
    }

    public string Link
    {
      get; set;
    }

    public string Address
    {
      get; set;
    }

    public bool CanHost
    {
      get; set;
    }

    public LobbyCommandJoin()
    {
      Version = "";
      AppVersion = "";
      AppName = "";
      MemberName = "";
      Password = "";
      Color = new Color(0, 0, 0);
      Status = "";
      Info = "";
      Link = "";
      Address = "";
      CanHost = false;
    }

    /// <summary>
    /// Needs all eleven fields, in the order ToCommands writes them: Version, AppVersion, AppName,
    /// MemberName, Password, Color, Status, Info, Link, Address, CanHost.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      // A list of ten fields, for example, throws here instead of leaving CanHost at false.
      if(commands.Count() < 11)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      Version = commands[0];
      AppVersion = commands[1];
      AppName = commands[2];
      MemberName = commands[3].Replace("\t", "    ");
      Password = commands[4];
      // The colour travels as text: ToCommands uses Color.ToString, and decoding passes that text
      // to the Color(string) constructor.
      Color = new Color(commands[5]);
      Status = commands[6];
      Info = commands[7];
      Link = commands[8];
      Address = commands[9];
      // Only the exact lowercase text "true" sets CanHost. "True", "1" or an empty field all give
      // false, which fits the "true"/"false" that ToCommands writes.
      CanHost = (commands[10] == "true");
    }

    public override List<string> ToCommands()
    {
      // Writes eleven entries in the same order that FromCommands reads them.
      return new List<string>(new[] { Version, AppVersion, AppName, MemberName, Password, Color.ToString(), Status, Info, Link, Address, (CanHost ? "true" : "false") });
    }
  }

  // change
  public class LobbyCommandChangeFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandChange();
    }
  }

  public class LobbyCommandChange : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "change";
    }

    public string AppVersion
    {
      get; set;
    }

    public string OldName
    {
      get; set;
    }

    public string NewName
    {
      get; set;
    }

    public string Password
    {
      get; set;
    }

    public Color Color
    {
      get; set;
    }

    public string Status
    {
      get; set;
    }

    public string Info
    {
      get; set;
    }

    public string Link
    {
      get; set;
    }

    public LobbyCommandChange()
    {
      AppVersion = "";
      OldName = "";
      NewName = "";
      Password = "";
      Color = new Color(0, 0, 0);
      Status = "";
      Info = "";
      Link = "";
    }

    /// <summary>
    /// Eight fields, in the order AppVersion, OldName, NewName, Password, Color, Status, Info,
    /// Link. Unlike join, the names keep their tabs.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 8)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      AppVersion = commands[0];
      OldName = commands[1];
      NewName = commands[2];
      Password = commands[3];
      Color = new Color(commands[4]);
      Status = commands[5];
      Info = commands[6];
      Link = commands[7];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { AppVersion, OldName, NewName, Password, Color.ToString(), Status, Info, Link });
    }
  }

  // bye
  public class LobbyCommandByeFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandBye();
    }
  }

  public class LobbyCommandBye : LobbyCommand
  {
    public string MemberName
    {
      get; set;
    }

    public override string GetMessageType()
    {
      return "bye";
    }

    public LobbyCommandBye()
    {
      MemberName = "";
    }

    /// <summary>
    /// Takes the member name from the first field and stores it as sent, tabs included.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 1)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      MemberName = commands[0];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { MemberName });
    }
  }

  // send
  public class LobbyCommandSendFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandSend();
    }
  }

  public class LobbyCommandSend : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "send";
    }

    public string Room
    {
      get; set;
    }

    public string MemberName
    {
      get; set;
    }

    public string Message
    {
      get; set;
    }

    public LobbyCommandSend()
    {
      Room = "";
      MemberName = "";
      Message = "";
    }

    /// <summary>
    /// Reads Room, member name and message text, in that order. Each field must be free of '\n',
    /// because LobbyCommandBuilder frames every field as a single line.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 3)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      Room = commands[0];
      MemberName = commands[1];
      Message = commands[2];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { Room, MemberName, Message });
    }
  }

  // host
  public class LobbyCommandHostFactory : LobbyCommandFactory
  {
    public LobbyCommand Create()
    {
      return new LobbyCommandHost();
    }
  }

  public class LobbyCommandHost : LobbyCommand
  {
    public override string GetMessageType()
    {
      return "host";
    }

    public string Room
    {
      get; set;
    }

    public string MemberName
    {
      get; set;
    }

    public LobbyCommandHost()
    {
      Room = "";
      MemberName = "";
    }

    /// <summary>
    /// Needs the room and the member name, read in that order.
    /// </summary>
    public override void FromCommands(List<string> commands)
    {
      if(commands.Count() < 2)
      {
        throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
      }

      Room = commands[0];
      MemberName = commands[1];
    }

    public override List<string> ToCommands()
    {
      return new List<string>(new[] { Room, MemberName });
    }
  }

  // connect
  public class LobbyCommandConnectFactory : LobbyCommandFactory
  {
    /// <summary>
    /// LobbyCommandBuilder looks this factory up under the name "connect".
    /// </summary>
    public LobbyCommand Create()
    {
      return new LobbyCommandConnect();
    }
  }
}
