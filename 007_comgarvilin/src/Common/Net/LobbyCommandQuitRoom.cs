/*
 * Defines the "quitroom" lobby message, which is a room and the member leaving it, and a factory
 * that creates an empty instance for FromCommands to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandQuitRoomFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandQuitRoom();
        }
    }
    public class LobbyCommandQuitRoom : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "quitroom";
        }

        public string Room
        {
            get; set;
        }
        public string MemberName
        {
            get; set;
        }
        public LobbyCommandQuitRoom()
        {
            Room = "";
            MemberName = "";
        }
        /// <summary>
        /// Two entries are required, room and then member. A shorter list throws the localized
        /// protocol error, and later entries are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 2)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Room = commands[0];
            MemberName = commands[1];
        }
        /// <summary>
        /// Mirrors the index order used by FromCommands, so its output parses back unchanged.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, MemberName };
        }
    }
}
