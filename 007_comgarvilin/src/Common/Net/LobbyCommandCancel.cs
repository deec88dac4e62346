/*
 * Defines the "cancel" lobby message, which is a room name and a member name, and a factory that
 * creates blank instances for FromCommands to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandCancelFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandCancel();
        }
    }
    public class LobbyCommandCancel : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "cancel";
        }
               

        public string Room
        {
            get; set;
        }
        public string MemberName
        {
            get; set;
        }

        public LobbyCommandCancel()
        {
            Room = "";
            MemberName = "";
        }
        /// <summary>
        /// Needs at least two entries, read by position as room and then member. Fewer throws the
        /// localized protocol error, and extra entries are ignored.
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
        /// The field order here must match the indexes FromCommands reads.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, MemberName };
        }
    }
}
