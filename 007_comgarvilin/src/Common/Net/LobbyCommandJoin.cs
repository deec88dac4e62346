/*
 * Defines the "join" lobby message: protocol version, app version, app name, member name,
 * password, color, status, info, platform, address, a can-host flag, and two optional trailing
 * fields, ID and server. FromCommands accepts 11, 12, or 13 or more entries, while ToCommands
 * emits all 13. This means messages without the trailing fields still parse, and the output of
 * this class can be read back in full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandJoinFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandJoin();
        }
    }
    public class LobbyCommandJoin : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "join";
        }

        public string Version
        {
            get; set;
        }
        public string AppVersion
        {
            get; set;
        }

        public string AppName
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

        public string Platform
        {
            get; set;
        }
        public string Address
        {
            get; set;
        }
        public bool CanHost
        {
            get; set;
        }
        public string ID
        {
            get; set;
        }
        public string Server
        {
            get; set;
        }

        public LobbyCommandJoin()
        {
            Version = "";
            AppVersion = "";
            AppName = "";
            MemberName = "";
            Password = "";
            Color = new Color(0, 0, 0);
            Status = "";
            Info = "";
            Platform = "";
            Address = "";
            CanHost = false;
            ID = "";
            Server = "";
        }
        /// <summary>
        /// Eleven entries are the minimum, and fewer throws the localized protocol error before
        /// anything is assigned.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 11)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Version = commands[0];
            AppVersion = commands[1];
            AppName = commands[2];
            // A tab in the member name is stored as four spaces, as the createuser and deleteuser
            // messages also do.
            MemberName = commands[3].Replace("\t", "    ");
            Password = commands[4];
            // The color is rebuilt from its text form with the Color string constructor and
            // written back through Color.ToString.
            Color = new Color(commands[5]);
            Status = commands[6];
            Info = commands[7];
            Platform = commands[8];
            Address = commands[9];
            // Only the lowercase text "true" sets CanHost.
            CanHost = (commands[10]=="true");
            // Index 11 exists only when there are at least 12 entries. Otherwise ID keeps its
            // earlier value, which is empty on a new instance. With exactly 12 entries, ID is read
            // and Server is left as it was.
            if (commands.Count() >= 11 + 1)
            {
                ID = commands[11];
            }
            if (commands.Count() >= 12 + 1)
            {
                Server = commands[12];
            }
        }
        public override List<string> ToCommands()
        {
            return new List<string> { Version, AppVersion, AppName, MemberName, Password, Color.ToString(), Status, Info, Platform, Address, CanHost?"true":"false", ID, Server };
        }
    }
}
