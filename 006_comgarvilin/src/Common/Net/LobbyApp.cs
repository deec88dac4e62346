/*
 * Keeps the server-side state of one lobby application: its members, its rooms and the users
 * registered with a password. Every change to the member and room lists takes a lock on the
 * instance, so callers on different threads see each add or remove as one step. The constructor
 * seeds an eternal room under the application's room name, and RemoveEmptyRooms never drops an
 * eternal room. RemoveMember takes a member out of each room before the app list, and
 * RemoveEmptyRooms needs Lobby assigned because it notifies through it.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
    public class LobbyApp : App
    {
        public LobbyServer Lobby { get; set; }
        public List<LobbyMember> Members { get; set; }
        public List<LobbyRoom> Rooms { get; set; }

        /// <summary>
        /// The names registered with a password, by name in any letter case.
        /// </summary>
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(System.StringComparer.OrdinalIgnoreCase);

        public LobbyApp(string name, bool publicApp, string roomName, Dictionary<string, string> message)
        {
            Members = new List<LobbyMember>();
            Rooms = new List<LobbyRoom>();
            Name = name;
            PublicApp = publicApp;
            RoomName = roomName;
            Message = message;
            AddRoom(new LobbyRoom(){Name=RoomName,IsEternal=true});
        }

        /// <summary>
        /// Adding the same member twice leaves a single entry.
        /// </summary>
        public void AddMember(LobbyMember member)
        {
            lock (this)
            {
                if (!Members.Contains(member))
                {
                    Members.Add(member);
                }
            }
        }

        public void RemoveMember(LobbyMember member)
        {
            lock (this)
            {
                // Rooms are cleared of the member first, so no room keeps a member the app no
                // longer lists.
                if (Members.Contains(member))
                {
                    foreach (var room in Rooms)
                    {
                        if (room.Members.Contains(member))
                        {
                            room.RemoveMember(member);
                        }
                    }   
                    Members.Remove(member);
                }
            }
        }

        public void AddRoom(LobbyRoom room)
        {
            lock (this)
            {
                if (!Rooms.Contains(room))
                {
                    Rooms.Add(room);
                }
            }
        }

        public void RemoveRoom(LobbyRoom room)
        {
            lock (this)
            {
                if (Rooms.Contains(room))
                {
                    Rooms.Remove(room);
                }
            }
        }

        public void RemoveEmptyRooms(LobbyMember member)
        {
            // Rooms are gathered under the lock and destroyed after it is released, so the send
            // runs outside the lock. Example: rooms global (eternal, empty), r1 (empty) and r2
            // (one member) give only r1.
            var removeRooms = new List<LobbyRoom>();           
            lock (this)
            {
                foreach (var room in Rooms)
                {
                    if (room.Members.Count() == 0 && !room.IsEternal)
                    {
                        removeRooms.Add(room);
                    }
                }
            }
            foreach (var room in removeRooms)
            {
                Lobby.SendToApp(member, new LobbyCommandDestroyRoom(){Room = room.Name});
                // This removal takes the lock again through RemoveRoom.
                RemoveRoom(room);
            }
        }
    }
}
