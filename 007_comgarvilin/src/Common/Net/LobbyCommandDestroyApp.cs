/*
 * Defines the "destroyapp" lobby message, whose single field names an app, and a factory that
 * returns a blank instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandDestroyAppFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandDestroyApp();
        }
    }
    public class LobbyCommandDestroyApp : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "destroyapp";
        }

        public string App
        {
            get; set;
        }

        public LobbyCommandDestroyApp()
        {
            App = "";
        }
        /// <summary>
        /// One entry is required and only the first is used. An empty list throws the localized
        /// protocol error.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            App = commands[0];
        }
        /// <summary>
        /// Returns a one-element list, matching the single index FromCommands reads.
        /// </summary>
        public override List<string> ToCommands()
        {
            return new List<string> { App };
        }
    }
}
