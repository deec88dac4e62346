/*
 * Defines the "destroyroom" lobby message, which carries just a room name, together with a factory
 * that creates an empty instance for FromCommands to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandDestroyRoomFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandDestroyRoom();
        }
    }
    public class LobbyCommandDestroyRoom : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "destroyroom";
        }

        public string Room
        {
            get; set;
        }
        public LobbyCommandDestroyRoom()
        {
            Room = "";
        }
        /// <summary>
        /// Reads the room from the first entry. With no entries it throws the localized protocol
        /// error, and any further entries are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {       
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Room = commands[0];
        }
        /// <summary>
        /// Returns one entry, the room name.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room };
        }
    }
}
