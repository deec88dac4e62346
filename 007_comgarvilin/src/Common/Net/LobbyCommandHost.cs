/*
 * Defines the "host" lobby message: a room, a member name and an optional gallery flag, plus a
 * factory that returns blank instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandHostFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandHost();
        }
    }
    public class LobbyCommandHost : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "host";
        }
               

        public string Room
        {
            get; set;
        }
        public string MemberName
        {
            get; set;
        }
        public bool IsGallery
        {
            get; set;
        }

        public LobbyCommandHost()
        {
            Room = "";
            MemberName = "";
            IsGallery = false;
        }
        /// <summary>
        /// Two entries are mandatory and the gallery flag in the third is optional. A two-entry
        /// message leaves IsGallery unchanged, which is false on a new instance.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 2)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Room = commands[0];
            MemberName = commands[1];
            if (commands.Count() > 2)
            {
                // Only the exact text "true" counts, and any other value, including "True", clears
                // the flag.
                IsGallery = (commands[2] == "true");
            }

        }
        /// <summary>
        /// Writes three entries every time, so the flag is sent even when it is false.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { Room, MemberName, IsGallery?"true":"false" };
        }
    }
}
