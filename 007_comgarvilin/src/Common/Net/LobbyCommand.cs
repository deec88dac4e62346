/*
 * Frames and parses the lobby's line-based protocol, in which each message is a type line, a line
 * holding the number of content lines and then that many lines. LobbyCommandBuilder keeps parse
 * state between Input calls, so one builder serves one stream. A static table maps each type name
 * to a factory that makes an empty command, which then fills itself from the content lines through
 * FromCommands. Each LobbyCommand subclass supplies its type name and the conversion to and from
 * its content lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;


namespace com.garvilin.Common.Net
{
	public class LobbyCommandBuilder
	{
		/// <summary>
		/// Filled once by the static constructor; AddFactory throws on a type already present, and
		/// GetFactory throws KeyNotFoundException for an unknown type.
		/// </summary>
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
			AddFactory("cancel", new LobbyCommandCancelFactory());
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
			AddFactory("deleteuser", new LobbyCommandDeleteUserFactory());
		}
		public static void AddFactory(string messageType, LobbyCommandFactory factory)
		{
			_factory.Add(messageType, factory);
		}
		public static LobbyCommandFactory GetFactory(string messageType)
		{
			return _factory[messageType];
		}

		/// <summary>
		/// -1 means the count line has not been read yet; together with a null _messageType it
		/// marks the start of a new message.
		/// </summary>
		private int _messageSize = -1;
		private List<string> _messageContents = new List<string>();
		private StringBuilder builder = new StringBuilder();
		private string _messageType = null;

		/// <summary>
		/// Only complete lines are handled and "\r" is removed, so CRLF works too; "system\n1\nhe"
		/// returns nothing and keeps "he", then "llo\n" returns one system command with message
		/// "hello".
		/// </summary>
		public List<LobbyCommand> Input(string buffer)
		{
			List<LobbyCommand> commands = new List<LobbyCommand>();
			builder.Append(buffer);

			for (; ; )
			{
				string func = builder.ToString();

				int pos = func.IndexOf('\n');
				if (pos == -1) break;

				var line = func.Substring(0, pos).Replace("\r", "");
				
				LobbyCommand command = InputLine(line);
				builder.Remove(0, pos + 1);
				if (command != null)
				{
					commands.Add(command);
				}
			}
			return commands;
		}

		/// <summary>
		/// Takes one line in three states: type, then count, then content; a count of 0 completes
		/// at once, so "connected\n0\n" needs no content line.
		/// </summary>
		public LobbyCommand InputLine(string line)
		{
			if (_messageType == null)
			{
				_messageType = line.ToString();
			}
			else if (_messageSize == -1)
			{
				int size;
				// A non-numeric or negative count resets the state and throws, so the next line is
				// read as a new type.
				if (!int.TryParse(line.ToString(), out size) || size < 0)
				{
					_messageType = null;
					_messageContents.Clear();
					throw new FormatException(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
				}
				_messageSize = size;

				if (_messageSize == 0)
				{
					return CompleteCommand();
				}
			}
			else
			{
				_messageContents.Add(line.ToString());
				if (_messageContents.Count() == _messageSize)
				{
					return CompleteCommand();
				}
			}
			return null;
		}

		/// <summary>
		/// An unregistered type yields null, which Input drops; the finally block resets the state
		/// even when FromCommands throws.
		/// </summary>
		private LobbyCommand CompleteCommand()
		{
			try
			{
				LobbyCommandFactory factory;
				if (!_factory.TryGetValue(_messageType, out factory))
				{
					return null;
				}
				LobbyCommand command = factory.Create();
				command.FromCommands(_messageContents);
				return command;
			}
			finally
			{
				_messageType = null;
				_messageSize = -1;

				_messageContents.Clear();
			}
		}

		/// <summary>
		/// Uses the same framing as the proxy's SendCommand; a command with no items gives just
		/// "type\n0\n".
		/// </summary>
		public string Output(LobbyCommand message)
		{
			List<string> commands = message.ToCommands();

			StringBuilder builder = new StringBuilder();
			builder.Append(message.GetMessageType());
			builder.Append("\n");

			builder.Append(commands.Count());
			builder.Append("\n");

			if (commands.Count() > 0)
			{
				builder.Append(string.Join("\n", commands));
				builder.Append("\n");
			}

			return builder.ToString();
		}
	}

    /// <summary>
    /// FromCommands receives only the content lines, and ToCommands returns them without the type
    /// and count lines, which the caller writes.
    /// </summary>
    public abstract class LobbyCommand
    {
		public abstract string GetMessageType();
		public abstract void FromCommands(List<string> commands);
		public abstract List<string> ToCommands();		
	}
    public class LobbyCommandConnectedFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandConnected();
        }
    };

    /// <summary>
    /// Carries no content, so its frame always has a count of 0.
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

    public class LobbyCommandDisconnectedFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandDisconnected();
        }
    };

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

    public class LobbyCommandSystemFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandSystem();
        }
    }

    public class LobbyCommandSystem : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "system";
        }
        public string Message { get; set; }

        public LobbyCommandSystem()
        {
            Message = "";
        }

        /// <summary>
        /// An empty list throws; lines after the first are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Message = commands[0];
        }
        public override List<string> ToCommands()
        {
            return new List<string>()
                {
                    Message,
                };
        }
    }

    public class LobbyCommandErrorFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandError();
        }
    }

    public class LobbyCommandError : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "error";
        }
        public string Message { get; set; }

        public LobbyCommandError()
        {
            Message = "";
        }

        /// <summary>
        /// Same rule as the system command: at least one line is required and only the first is
        /// kept.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Message = commands[0];
        }
        public override List<string> ToCommands()
        {
            return new List<string>()
                {
                    Message,
                };
        }
    }

    public class LobbyCommandCreateUserFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandCreateUser();
        }
    }
}
