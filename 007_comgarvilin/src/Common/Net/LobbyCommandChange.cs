/*
 * Defines the "change" lobby message, which carries eight positional fields: app version, old
 * name, new name, password, color, status, info and link. A new instance starts with empty strings
 * and a Color built from (0, 0, 0). FromCommands overwrites these from a received field list, and
 * ToCommands writes them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandChangeFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandChange();
        }
    }
    public class LobbyCommandChange : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "change";
        }

        public string AppVersion
        {
            get; set;
        }
        public string OldName
        {
            get; set;
        }
        public string NewName
        {
            get; set;
        }
        public string Password
        {
            get; set;
        }
        public Color Color
        {
            get; set;
        }
        public string Status
        {
            get; set;
        }
        public string Info
        {
            get; set;
        }
        public string Link
        {
            get; set;
        }

        public LobbyCommandChange()
        {
            AppVersion = "";
            OldName = "";
            NewName = "";
            Password = "";
            Color = new Color(0, 0, 0);
            Status = "";
            Info = "";
            Link = "";
        }
        /// <summary>
        /// At least eight entries are required. Fewer throws the localized protocol error before
        /// any property is assigned, so a rejected list leaves the earlier values in place.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 8)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            AppVersion = commands[0];
            OldName = commands[1];
            NewName = commands[2];
            Password = commands[3];
            // The color travels as text and is rebuilt with the Color string constructor.
            // ToCommands emits it through Color.ToString.
            Color = new Color(commands[4]);
            Status = commands[5];
            Info = commands[6];
            Link = commands[7];
        }
        public override List<string> ToCommands()
        {
            return new List<string> { AppVersion, OldName, NewName, Password, Color.ToString(), Status, Info, Link };
        }
    }
}
