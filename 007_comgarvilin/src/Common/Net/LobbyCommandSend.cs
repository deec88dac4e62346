/*
 * Defines the "send" lobby message, which carries a room name, a member name and a message text as
 * three positional fields, plus a factory that returns blank instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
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
        /// Three entries are required. A shorter list throws the localized protocol error before
        /// any property is set, and entries after the third are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 3)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }

            Room = commands[0];
            MemberName = commands[1];
            Message = commands[2];
        }
        /// <summary>
        /// Uses the same room, member, message order that FromCommands reads.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, MemberName, Message };
        }
    }
}
