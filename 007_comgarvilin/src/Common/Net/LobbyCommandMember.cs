/*
 * Encodes a whole member list as one flat field list. The header gives the number of fields per
 * member and then the member count, and each member follows as a fixed-size block. ToCommands
 * writes 18 fields per member. FromCommands accepts any block size of 14 or more: it reads the
 * later optional fields only when the block is wide enough and skips any extra fields. Parsed
 * members are appended to Members, and each one's ConnectTo is resolved against the members
 * already in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandMemberFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandMember();
        }
    }
    public class LobbyCommandMember : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "member";
        }

        public List<LobbyMember> Members
        {
            get; set;
        }

        public LobbyCommandMember()
        {
            Members = new List<LobbyMember>();
        }
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 2)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            int oneLength = int.Parse(commands[0]);
            int participanceCount = int.Parse(commands[1]);
            // Rejects a block size under 14, a negative count, or a list too short for all the
            // blocks. The product is computed as a long so that a huge count cannot overflow the
            // check. For example, 18 fields and 2 members need 2 + 36 = 38 entries.
            if (oneLength < 14 || participanceCount < 0 || 2L + (long)participanceCount * oneLength > commands.Count())
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            for (int i = 0; i < participanceCount; i++)
            {
                // Member i's block starts at i * oneLength + 2, which skips the two header
                // entries. With oneLength 18, member 1 starts at index 20 and its name is at index
                // 22.
                string appVersion = commands[i * oneLength + 2 + 0];
                string app = commands[i * oneLength + 1 + 2 + 0];
                string name = commands[i * oneLength + 2 + 2 + 0];
                string room = commands[i * oneLength + 3 + 2 + 0];
                string host = commands[i * oneLength + 4 + 2 + 0];
                string connect = commands[i * oneLength + 5 + 2 + 0];
                string start = commands[i * oneLength + 6 + 2 + 0];
                string color = commands[i * oneLength + 7 + 2 + 0];
                string status = commands[i * oneLength + 8 + 2 + 0];
                string connectTo = commands[i * oneLength + 9 + 2 + 0];
                string info = commands[i * oneLength + 10 + 2 + 0];
                string address = commands[i * oneLength + 11 + 2 + 0];
                string canHost = commands[i * oneLength + 12 + 2 + 0];
                int order = int.Parse(commands[i * oneLength + 13 + 2 + 0]);
                string id = "";
                // Fields 15 to 18 (ID, server, gallery flag, platform) are read only when the
                // block is wide enough. A 14-field block leaves them empty or false.
                if (oneLength>14)
                {
                    id = commands[i * oneLength + 14 + 2 + 0];
                }
                string server = "";
                if (oneLength>15)
                {
                    server = commands[i * oneLength + 15 + 2 + 0];
                }
                bool isGallery = false;
                if (oneLength > 16)
                {
                    isGallery = commands[i * oneLength + 16 + 2 + 0]=="true";
                }
                string platform = "";
                if (oneLength > 17)
                {
                    platform = commands[i * oneLength + 17 + 2 + 0];
                }

                LobbyMember connectToMember = null;
                // The target is matched by name, ignoring case, among the members already in the
                // list, so it can only link to an earlier entry or to one present before this
                // parse. With zero matches, or more than one, ConnectTo stays null.
                IEnumerable<LobbyMember> members = from x in Members where x.Name.Equals(connectTo, StringComparison.OrdinalIgnoreCase) select x;
                if (members.Count() == 1)
                {
                    connectToMember = members.First();
                }
                // The host, connect and start flags are true only for the exact words "host",
                // "connect" and "start", and any other text reads as false.
                LobbyMember p = new LobbyMember() { AppVersion = appVersion, App = app, Name = name, Room = room, Host = (host == "host"), Connect = (connect == "connect"), Start = (start == "start"), Color = new Color(color), Status = status, Info = info, Address = address, CanHost = (canHost=="true"), ConnectTo = connectToMember, Order = order, ID = id, Server = server, IsGallery= isGallery, Platform = platform };
                Members.Add(p);
            }
        }
        public override List<string> ToCommands()
        {
            List<string> res = new List<string>();
            // The block size is written as 18, matching the eighteen entries added per member
            // below.
            res.Add("18");
            res.Add(Members.Count().ToString());
            foreach (LobbyMember member in Members)
            {
                res.Add(member.AppVersion);
                res.Add(member.App);
                res.Add(member.Name);
                res.Add(member.Room);
                res.Add(member.Host?"host":"nothost");
                res.Add(member.Connect?"connect":"notconnect");
                res.Add(member.Start?"start":"notstart");
                res.Add(member.Color.ToString());
                res.Add(member.Status);
                // The link is sent as the target's name, or as an empty string when there is no
                // target. It is looked up again by name when parsed.
                res.Add(member.ConnectTo != null ? member.ConnectTo.Name : "");
                res.Add(member.Info);
                res.Add(member.Address);
                res.Add(member.CanHost ? "true" : "false");
                res.Add(member.Order.ToString());
                res.Add(member.ID);
                res.Add(member.Server);
                res.Add(member.IsGallery ? "true" : "false");
                res.Add(member.Platform);
            }
            return res;
        }
    }
}
