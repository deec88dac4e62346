/*
 * Defines the "createuser" lobby message: app, user name, password and link as four positional
 * fields. FromCommands and ToCommands share one field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandCreateUser : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "createuser";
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
        public string Link
        {
            get; set;
        }

        public LobbyCommandCreateUser()
        {
            App = "";            
            Name = "";
            Password = "";
            Link = "";
        }
        /// <summary>
        /// Fewer than four entries throws the localized protocol error. Otherwise each entry maps
        /// to one property by index, and extras are ignored.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 4)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            App = commands[0];
            // Each tab in the name becomes four spaces, so "a\tb" is stored as "a    b", and
            // ToCommands writes the replaced form.
            Name = commands[1].Replace("\t", "    ");
            Password = commands[2];
            Link = commands[3];
        }
        public override List<string> ToCommands()
        {
            return new List<string> { App, Name, Password, Link };
        }
    }
}
