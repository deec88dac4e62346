/*
 * Defines the "createapp" lobby message, which is an app name and a room name, and a factory that
 * returns an empty instance for parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandCreateAppFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandCreateApp();
        }
    }
    public class LobbyCommandCreateApp : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "createapp";
        }

        public string App
        {
            get; set;
        }
        public string Room
        {
            get; set;
        }        

        /// <summary>
        /// Both fields start as empty strings, so ToCommands on a fresh instance produces two empty
        /// entries rather than nulls.
        /// </summary>
        public LobbyCommandCreateApp()
        {
            App = "";            
            Room = "";
        }
        /// <summary>
        /// Requires at least two entries, taken as app and then room. Fewer throws the localized
        /// protocol error, and anything after the second entry is ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 2)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            App = commands[0];
            Room = commands[1];
        }
        /// <summary>
        /// Uses the same two-field order that FromCommands expects.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { App, Room };
        }
    }
}
