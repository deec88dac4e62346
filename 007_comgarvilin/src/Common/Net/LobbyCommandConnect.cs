/*
 * Defines the "connect" lobby message: host, room, sending member, target member, target address,
 * an integer order and a gallery flag. FromCommands reads these by position from a received field
 * list, and ToCommands writes all seven back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandConnectFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandConnect();
        }
    }
    public class LobbyCommandConnect : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "connect";
        }

        public string Host
        {
            get; set;
        }
        public string Room
        {
            get; set;
        }
        public string MemberFrom
        {
            get; set;
        }
        public string MemberTo
        {
            get; set;
        }
        public string AddressTo
        {
            get; set;
        }
        public int Order
        {
            get; set;
        }
        public bool IsGallery
        {
            get; set;
        }

        public LobbyCommandConnect()
        {
            Host = "";
            Room = "";
            MemberFrom = "";
            MemberTo = "";
            AddressTo = "";
            Order = 0;
            IsGallery = false;
        }
        /// <summary>
        /// Six entries are the minimum, and the seventh (the gallery flag) is optional. A six-entry
        /// list parses with IsGallery left as it was, which is false on a new instance.
        /// </summary>
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 6)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            Host = commands[0];
            Room = commands[1];
            MemberFrom = commands[2];
            MemberTo = commands[3];
            AddressTo = commands[4];
            // int.Parse throws on non-numeric or out-of-range text, and by then the first five
            // properties have already been assigned.
            Order = int.Parse(commands[5]);
            if (commands.Count() > 6)
            {
                // Only the exact lowercase text "true" sets the flag, so "True" or "1" read as
                // false.
                IsGallery = (commands[6]=="true");
            }
        }
        public override List<string> ToCommands()
        {
            return new List<string> { Host, Room, MemberFrom, MemberTo, AddressTo, Order.ToString(), IsGallery?"true":"false" };
        }
    }
}
