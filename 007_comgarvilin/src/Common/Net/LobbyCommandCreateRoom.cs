/*
 * Defines the "createroom" lobby message with three positional fields (room name, password and
 * message) and a factory that hands out a blank instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandCreateRoomFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandCreateRoom();
        }
    }
    public class LobbyCommandCreateRoom : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "createroom";
        }

        public string Room
        {
            get; set;
        }
        public string Password
        {
            get; set;
        }
        public string Message
        {
            get; set;
        }
        public LobbyCommandCreateRoom()
        {
            Room = "";
            Password = "";
            Message = "";
        }
        /// <summary>
        /// Three entries are required, in the order room, password, message. A shorter list throws
        /// the localized protocol error, and extra entries are dropped.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 3)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }

            Room = commands[0];
            Password = commands[1];
            Message = commands[2];
        }
        /// <summary>
        /// Emits the fields in the order FromCommands reads them, so the output of ToCommands
        /// parses back to the same values.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, Password, Message };
        }
    }
}
