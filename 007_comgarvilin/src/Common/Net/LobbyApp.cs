/*
 * Holds one app's lobby state: the members connected to it, its rooms and its users registered
 * with a password. The constructor adds an eternal room named after RoomName, so every app starts
 * with one room that RemoveEmptyRooms never deletes. Every change to Members or Rooms happens
 * under lock(this), and RemoveMember also removes the member from each room.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net {
    public class LobbyApp : App {
        public LobbyServer Lobby {
            get;
            set;
        }

        public List<LobbyMember> Members {
            get;
            set;
        }

        public List<LobbyRoom> Rooms {
            get;
            set;
        }

        /// <summary>
        /// The names registered with a password, by name in any letter case.
        /// </summary>
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);

        public LobbyApp(string name, bool publicApp, string roomName, Dictionary<string, string> message) {
            this.Members = new List<LobbyMember>();
            this.Rooms = new List<LobbyRoom>();
            this.Name = name;
            this.PublicApp = publicApp;
            this.RoomName = roomName;
            this.Message = message;
            this.AddRoom(new LobbyRoom() {
                Name = this.RoomName,
                IsEternal = true
            });
        }

        /// <summary>
        /// A member already present, by the type's equality, is not added a second time.
        /// </summary>
        public void AddMember(LobbyMember member) {
            lock (this) {
                if (!this.Members.Contains(member)) {
                    this.Members.Add(member);
                }
            }
        }

        /// <summary>
        /// Removes the member from every room that holds it, then from Members, all under one lock.
        /// A member that is not in Members is left alone, even if a room still lists it.
        /// </summary>
        public void RemoveMember(LobbyMember member) {
            lock (this) {
                if (this.Members.Contains(member)) {
                    foreach (LobbyRoom room in this.Rooms) {
                        if (room.Members.Contains(member)) {
                            room.RemoveMember(member);
                        }
                    }
                    this.Members.Remove(member);
                }
            }
        }

        public void AddRoom(LobbyRoom room) {
            lock (this) {
                if (!this.Rooms.Contains(room)) {
                    this.Rooms.Add(room);
                }
            }
        }

        public void RemoveRoom(LobbyRoom room) {
            lock (this) {
                if (this.Rooms.Contains(room)) {
                    this.Rooms.Remove(room);
                }
            }
        }

        /// <summary>
        /// First collects the non-eternal rooms with no members under the lock. Then, for each one,
        /// it checks again under the lock that the room is still empty and that Remove really took
        /// it out. Remove returns false if the room has already left the list. Only those rooms
        /// cause a LobbyCommandDestroyRoom, sent to the given member through Lobby after the lock
        /// is released.
        /// </summary>
        public void RemoveEmptyRooms(LobbyMember member) {
            List<LobbyRoom> removeRooms = new List<LobbyRoom>();
            lock (this) {
                foreach (LobbyRoom room in this.Rooms) {
                    if (room.Members.Count() == 0 && room.IsEternal == false) {
                        removeRooms.Add(room);
                    }
                }
            }
            foreach (LobbyRoom del in removeRooms) {
                lock (this) {
                    if (del.Members.Count() != 0 || !this.Rooms.Remove(del)) {
                        continue;
                    }
                }
                this.Lobby.SendToApp(member, new LobbyCommandDestroyRoom() { Room = del.Name });
            }
        }
    }
}
