/*
 * Defines the "bye" lobby message, whose only field is a member name, and a factory that hands out
 * empty instances for FromCommands to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandByeFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandBye();
        }
    }
    public class LobbyCommandBye : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "bye";
        }

        public string MemberName
        {
            get; set;
        }        

        public LobbyCommandBye()
        {
            MemberName = "";
        }
        /// <summary>
        /// Only the first entry is read and any further entries are ignored. An empty list throws
        /// with the localized protocol-error text.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            MemberName = commands[0];
        }
        /// <summary>
        /// Produces one entry, so passing this output to FromCommands restores MemberName.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { MemberName };
        }
    }
}
