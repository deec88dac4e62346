/*
 * Command model of the lobby protocol. Each concrete command names its wire type through
 * GetMessageType, turns its fields into content lines with ToCommands, and fills them back from
 * lines with FromCommands. A matching factory lets LobbyCommandBuilder create an empty instance
 * from the type string alone. The commands here cover connection state, server text and errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// GetMessageType must return the same key that the builder registry and the client's handler
    /// table use; otherwise a received command of this class is not matched to its handler.
    /// </summary>
    public abstract class LobbyCommand
    {
        public abstract String GetMessageType();

        public abstract void FromCommands(List<String> commands);

        public abstract List<String> ToCommands();
    }

    public class LobbyCommandConnectedFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandConnected();
        }
    }
    public class LobbyCommandConnected : LobbyCommand
    {
        public override String GetMessageType()
        {
            return "connected";
        }

        /// <summary>
        /// connected carries no content lines, so it travels as connected\n0\n.
        /// </summary>
        public override void FromCommands(List<String> commands) { }
        public override List<String> ToCommands() { return new List<string>(); }
    }
    public class LobbyCommandDisconnectedFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandDisconnected();
        }
    }
    public class LobbyCommandDisconnected : LobbyCommand
    {
        public override String GetMessageType()
        {
            return "disconnected";
        }

        public override void FromCommands(List<String> commands) { }
        public override List<String> ToCommands() { return new List<string>(); }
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
        public override String GetMessageType()
        {
            return "system";
        }

        public String Message { get; set; }

        /// <summary>
        /// Message starts empty, so ToCommands always yields exactly one line.
        /// </summary>
        public LobbyCommandSystem()
        {
            this.Message = "";
        }

        /// <summary>
        /// At least one line is required, otherwise a localized Lobby_ProtocolError is thrown;
        /// lines after the first are ignored.
        /// </summary>
        public override void FromCommands(List<String> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString(null, "Lobby_ProtocolError"));
            }
            this.Message = commands[0];
        }

        public override List<String> ToCommands()
        {
            return new List<string>() { Message };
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
        public override String GetMessageType()
        {
            return "error";
        }

        public String Message { get; set; }

        public LobbyCommandError()
        {
            this.Message = "";
        }

        /// <summary>
        /// Same one-line rule as the system command.
        /// </summary>
        public override void FromCommands(List<String> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString(null, "Lobby_ProtocolError"));
            }
            this.Message = commands[0];
        }

        public override List<String> ToCommands()
        {
            return new List<string>() { Message };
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
