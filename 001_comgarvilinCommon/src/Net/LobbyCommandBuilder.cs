/*
 * Turns a text stream into lobby commands and back. Each message is framed as its type name on one
 * line, the field count on the next, then one line per field, for example
 * "host\n2\nlobby\nalice\n". Output writes this form and Input reads it, buffering partial text
 * between calls and keeping the parse state in the instance fields. The static table, filled once
 * in the static constructor, maps each type name to the factory that makes an empty command for
 * FromCommands to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
  public class LobbyCommandBuilder
  {
    public static Dictionary<string, LobbyCommandFactory> _factory;

    static LobbyCommandBuilder()
    {
      _factory = new Dictionary<string, LobbyCommandFactory>();

      AddFactory("connected", new LobbyCommandConnectedFactory());
      AddFactory("disconnected", new LobbyCommandDisconnectedFactory());
      AddFactory("system", new LobbyCommandSystemFactory());
      AddFactory("error", new LobbyCommandErrorFactory());
      AddFactory("join", new LobbyCommandJoinFactory());
      AddFactory("change", new LobbyCommandChangeFactory());
      AddFactory("bye", new LobbyCommandByeFactory());
      AddFactory("send", new LobbyCommandSendFactory());

      AddFactory("host", new LobbyCommandHostFactory());
      AddFactory("connect", new LobbyCommandConnectFactory());

      AddFactory("cancel", new LobbyCommandCancelFactory()); // connect -> lobby
      AddFactory("gamestart", new LobbyCommandGameStartFactory());
      AddFactory("gameover", new LobbyCommandGameOverFactory());
      AddFactory("createroom", new LobbyCommandCreateRoomFactory());
      AddFactory("destroyroom", new LobbyCommandDestroyRoomFactory());
      AddFactory("joinroom", new LobbyCommandJoinRoomFactory());
      AddFactory("quitroom", new LobbyCommandQuitRoomFactory());

      AddFactory("createapp", new LobbyCommandCreateAppFactory());
      AddFactory("destroyapp", new LobbyCommandDestroyAppFactory());

      AddFactory("p", new LobbyCommandPingFactory());

      AddFactory("member", new LobbyCommandMemberFactory());
      AddFactory("room", new LobbyCommandRoomFactory());

      AddFactory("createuser", new LobbyCommandCreateUserFactory());
    }

    // =========================
    // instance

    // input
    private int _messageSize = -1;

    private List<string> _messageContents = new List<string>();

    /// <summary>
    /// Null while waiting for a type line. Together with _messageSize, where -1 means the count
    /// line is still due, it tells InputLine what the next line is.
    /// </summary>
    private string _messageType;

    private StringBuilder builder = new StringBuilder();

    public static void AddFactory(string messageType, LobbyCommandFactory factory)
    {
      // Dictionary.Add throws if the same type name is registered twice.
      _factory.Add(messageType, factory);
    }

    public static LobbyCommandFactory GetFactory(string messageType)
    {
      return _factory[messageType];
    }

    /// <summary>
    /// Appends the chunk, splits off every complete line ending in '\n', drops any '\r', and feeds
    /// each line to InputLine. Text after the last newline stays in builder for the next call. A
    /// chunk can finish several messages, so two whole messages give a list of two and a partial
    /// one gives an empty list.
    /// </summary>
    public List<LobbyCommand> Input(string buffer)
    {
      var ret = new List<LobbyCommand>();

      builder.Append(buffer);

      while(true)
      {
        var s = builder.ToString();
        var newline = s.IndexOf('\n');

        // まだ改行文字が受信してないときは終了
        if(newline == -1)
        {
          break;
        }

        // The line is removed before it is parsed, so if InputLine throws, the bad line is already
        // gone and the rest of the buffer is kept.
        builder.Remove(0, newline + 1);

        var line = InputLine(s.Substring(0, newline).Replace("\r", ""));

        // 受信できているとき
        if(line != null)
        {
          ret.Add(line);
        }
      }

      return ret;
    }

    /// <summary>
    /// Moves the parse state on by one line. It returns a command only when the line completes a
    /// message, and otherwise returns null.
    /// </summary>
    public LobbyCommand InputLine(string line)
    {
      if(_messageType == null)
      {
        if(!_factory.ContainsKey(line))
        {
          // An unknown type leaves _messageType null, so the following line is again read as a
          // type name.
          throw ProtocolError();
        }

        _messageType = line.ToString();
      }
      else
      {
        if(_messageSize == -1)
        {
          int size;
          if(!int.TryParse(line, out size) || size < 0)
          {
            _messageType = null;
            _messageContents.Clear();
            throw ProtocolError();
          }

          _messageSize = size;
          // A count of 0 finishes the message at once with an empty field list, as for
          // "connected\n0\n".
          if(_messageSize == 0)
          {
            var ret = GetFactory(_messageType).Create();
            ret.FromCommands(_messageContents);

            _messageType = null;
            _messageSize = -1;
            _messageContents.Clear();

            return ret;
          }
        }
        else
        {
          _messageContents.Add(line.ToString());

          if(_messageContents.Count() == _messageSize)
          {
            var ret = GetFactory(_messageType).Create();
            ret.FromCommands(_messageContents);

            _messageType = null;
            _messageSize = -1;
            _messageContents.Clear();

            return ret;
          }
        }
      }

      return null;
    }

    private static Exception ProtocolError()
    {
      return new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
    }

    public string Output(LobbyCommand message)
    {
      var context = message.ToCommands();

      var ret = new StringBuilder();

      ret.Append(message.GetMessageType());
      ret.Append("\n");
      ret.Append(context.Count());
      ret.Append("\n");
      // With no fields nothing follows the count line, which matches the reader's zero-count case.
      if(context.Count() > 0)
      {
        ret.Append(String.Join("\n", context));
        ret.Append("\n");
      }

      return ret.ToString();
    }
  }
}
