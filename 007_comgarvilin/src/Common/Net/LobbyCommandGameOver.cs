/*
 * Defines the "gameover" lobby message, a room name and a member name in fixed order, and a
 * factory that produces empty instances for parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandGameOverFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandGameOver();
        }
    }
    public class LobbyCommandGameOver : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "gameover";
        }


        public string Room
        {
            get; set;
        }
        public string MemberName
        {
            get; set;
        }

        public LobbyCommandGameOver()
        {
            Room = "";
            MemberName = "";
        }
        /// <summary>
        /// Requires two entries, room first and member second. A shorter list throws the localized
        /// protocol error, and extra entries are skipped.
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
        /// Uses the same order as FromCommands, so a round trip keeps both fields.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, MemberName };
        }
    }
}
