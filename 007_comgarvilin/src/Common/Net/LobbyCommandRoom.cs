/*
 * Encodes a room list. The first entry is the room count, and each room follows as a size entry
 * plus that many fields, the first two being the name and an "ON"/"OFF" password marker.
 * FromCommands reads only the name and the marker and uses the size to jump past any extra fields,
 * so blocks longer than two still parse. ToCommands writes size 2 for every room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Resource;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandRoomFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandRoom();
        }
    }
    public class LobbyCommandRoom : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "room";
        }

        public List<LobbyRoom> Rooms
        {
            get; set;
        }
        public LobbyCommandRoom()
        {
            Rooms = new List<LobbyRoom>();
        }
        public override void FromCommands(List<string> commands)
        {
            if (commands.Count() < 1)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            int roomCount = int.Parse(commands[0]);
            // Each room needs at least three entries (size, name, marker), so the count may not
            // exceed (Count - 1) / 3. With 7 entries, at most 2 rooms are allowed.
            if (roomCount < 0 || roomCount > (commands.Count() - 1) / 3)
            {
                throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
            }
            int current = 1;
            for (int i=0; i< roomCount; i++)
            {
                LobbyRoom room = new LobbyRoom();
                if (current >= commands.Count())
                {
                    throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
                }
                int size = int.Parse(commands[current]); current++;
                // A size below 2, or a block that runs past the end, throws. The long arithmetic
                // keeps a huge size from wrapping around.
                if (size < 2 || (long)current + size > commands.Count())
                {
                    throw new Exception(ResourceManager.Instance.GetString("Lobby_ProtocolError"));
                }
                int next = current + size;
                room.Name = commands[current]; current++;
                room.IsPassword = (commands[current] == "ON"); current++; 
                // Jumps to the end of the block, skipping any fields beyond the two that were
                // read.
                current = next;
                Rooms.Add(room);
            }
        }
        public override List<string> ToCommands()
        {
            List<string> res = new List<string>();
            res.Add(Rooms.Count().ToString());
            foreach (LobbyRoom room in Rooms)
            {
                res.Add(2.ToString());
                res.Add(room.Name);
                // The marker is set from whether Password is empty, not from IsPassword.
                res.Add(room.Password.Equals("") ? "OFF" : "ON");
            }
            return res;
        }
    }
}
