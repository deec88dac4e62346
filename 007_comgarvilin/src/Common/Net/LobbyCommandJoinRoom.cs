using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandJoinRoomFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandJoinRoom();
        }
    }
    /// <summary>
    /// Request for a member to enter a room, giving the room password.
    /// </summary>
    public class LobbyCommandJoinRoom : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "joinroom";
        }

        public string Room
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
        public LobbyCommandJoinRoom()
        {
            Room = "";
            MemberName = "";
            Password = "";
        }
        public override void FromCommands(List<string> commands)
        {
            // Needs Room, MemberName and Password; fewer fields is a protocol error.
            if (commands.Count() < 3)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }

            Room = commands[0];
            MemberName = commands[1];
            Password = commands[2];
        }
        public override List<string> ToCommands()
        {
            // Order is Room, MemberName, Password, as FromCommands reads them.
            return new List<string> { Room, MemberName, Password };
        }
    }
}
