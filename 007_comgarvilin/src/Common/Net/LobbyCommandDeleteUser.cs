/*
 * Defines the "deleteuser" lobby message, which has three positional fields naming an app, a user
 * and that user's password. A factory creates empty instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandDeleteUserFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandDeleteUser();
        }
    }
    public class LobbyCommandDeleteUser : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "deleteuser";
        }

        public string App
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }
        public string Password
        {
            get; set;
        }

        public LobbyCommandDeleteUser()
        {
            App = "";
            Name = "";
            Password = "";
        }
        /// <summary>
        /// At least three entries are needed. A shorter list throws the localized protocol error,
        /// and extra entries are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 3)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            App = commands[0];
            // Each tab in the name is widened to four spaces, the same conversion the createuser
            // message applies to its name field.
            Name = commands[1].Replace("\t", "    ");
            Password = commands[2];
        }
        public override List<string> ToCommands()
        {
            return new List<string> { App, Name, Password };
        }
    }
}
