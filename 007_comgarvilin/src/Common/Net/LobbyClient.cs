/*
 * Client-side lobby state, shared by all concrete clients: the known members and rooms, the local
 * member and a table of callbacks by command name. Each add, remove or clear changes the plain
 * list under lock(this) and then makes the same change to its ObservableCollection through
 * UIDispatcher, so the UI copy follows the list. Room changes fire ChangeList, both directly and
 * through each room's own ChangeList event, which is forwarded while the room is in the list.
 * Subclasses provide the network operations as the abstract methods.
 */
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using static com.garvilin.Common.Net.TcpEndPoint;

namespace com.garvilin.Common.Net {
    public abstract class LobbyClient {
        /// <summary>
        /// Backing lists for the members and rooms; GetMembers and GetRooms return these same
        /// lists, not copies.
        /// </summary>
        public List<LobbyMember> _members = new List<LobbyMember>();
        public List<LobbyRoom> _rooms = new List<LobbyRoom>();

        public ErrorCallback OnError = null;

        public delegate void ChangeListDelegate();
        public delegate void CommandDelegate(LobbyCommand command);
        public delegate void ErrorCallback(ErrorCode error);

        public LobbyMember LocalMember {
            get;
            set;
        }

        public ObservableCollection<LobbyMember> MembersUI {
            get;
            set;
        }

        public ObservableCollection<LobbyRoom> RoomsUI {
            get;
            set;
        }

        public ObservableCollection<LobbyMessage> MessagesUI {
            get;
            set;
        }

        public ChangeListDelegate ChangeList {
            get;
            set;
        }

        public Dictionary<string, List<CommandDelegate>> CallbackTable {
            get;
            set;
        }

        /// <summary>
        /// ClearRoom runs here, so every new client already holds one placeholder room. ChangeList
        /// is still null at this point, so no handler fires.
        /// </summary>
        public LobbyClient() {
            this.CallbackTable = new Dictionary<string, List<CommandDelegate>>();
            this.MembersUI = new ObservableCollection<LobbyMember>();
            this.RoomsUI = new ObservableCollection<LobbyRoom>();
            this.MessagesUI = new ObservableCollection<LobbyMessage>();
            this.ClearRoom();
        }

        public abstract bool IsLogin();
        public abstract Task Init(HTTP http, string host, int port);
        public abstract void Destroy();
        public abstract void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string platform, string clientaddress, bool canhost, string ID, string server);
        public abstract void Bye();
        public abstract bool CreateRoom(string roomName, string password, string message);
        public abstract bool JoinRoom(string roomName, string password);
        public abstract void QuitRoom(string roomName);
        public abstract void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link);
        public abstract void Host(bool gallery);
        public abstract void Connect(string playerName, bool gallery);
        public abstract void GameStart();
        public abstract void GameOver();
        public abstract void Cancel();
        public abstract void SendMessage(string message);

        /// <summary>
        /// Creates the command's list on first use, and ignores a delegate that is already
        /// registered for that command.
        /// </summary>
        public virtual void AddCallback(string command, CommandDelegate callback) {
            if (!this.CallbackTable.ContainsKey(command)) {
                this.CallbackTable.Add(command, new List<CommandDelegate>());
            }
            if (!this.CallbackTable[command].Contains(callback)) {
                this.CallbackTable[command].Add(callback);
            }
        }

        /// <summary>
        /// An unknown command is ignored. A command whose last callback is removed keeps its empty
        /// list in the table.
        /// </summary>
        public virtual void RemoveCallback(string command, CommandDelegate callback) {
            if (!this.CallbackTable.ContainsKey(command)) {
                return;
            }
            if (this.CallbackTable[command].Contains(callback)) {
                this.CallbackTable[command].Remove(callback);
            }
        }
        public List<LobbyMember> GetMembers() {
            return this._members;
        }

        public void AddMember(LobbyMember member) {
            lock (this) {
                this._members.Add(member);
            }
            UIDispatcher.UIDispatch(() => {
                this.MembersUI.Add(member);
            });
        }

        public void RemoveMember(LobbyMember member) {
            lock (this) {
                this._members.Remove(member);
            }
            UIDispatcher.UIDispatch(() => {
                this.MembersUI.Remove(member);
            });
        }

        public void ClearMember() {
            lock (this) {
                this._members.Clear();
            }
            UIDispatcher.UIDispatch(() => {
                if (this.MembersUI.Count > 0) {
                    this.MembersUI.Clear();
                }
            });
        }

        /// <summary>
        /// Matches names in any letter case. It returns null when no member matches and also when
        /// two or more match.
        /// </summary>
        public LobbyMember GetMember(string name) {
            lock (this) {
                IEnumerable<LobbyMember> matchedMember = (from x in this.GetMembers() where x.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x);
                if (matchedMember.Count() == 1) {
                    return matchedMember.First();
                }
                return null;
            }
        }

        public List<LobbyRoom> GetRooms() {
            return this._rooms;
        }

        /// <summary>
        /// ChangeList fires before the room is added. The room's own ChangeList is then wired to
        /// OnChangeList, so later changes inside the room reach this client's handler.
        /// </summary>
        public void AddRoom(LobbyRoom room) {
            if (this.ChangeList != null) {
                this.ChangeList();
            }
            lock (this) {
                this._rooms.Add(room);
                room.ChangeList += OnChangeList;
            }
            UIDispatcher.UIDispatch(() => {
                this.RoomsUI.Add(room);
            });
        }

        /// <summary>
        /// Unsubscribes from the room's ChangeList, so a removed room no longer raises this
        /// client's event.
        /// </summary>
        public void RemoveRoom(LobbyRoom room) {
            if (this.ChangeList != null) {
                this.ChangeList();
            }
            lock (this) {
                this._rooms.Remove(room);
                room.ChangeList -= OnChangeList;
            }
            UIDispatcher.UIDispatch(() => {
                this.RoomsUI.Remove(room);
            });
        }

        /// <summary>
        /// After clearing, the rooms list always holds exactly one room, a placeholder named by the
        /// "NewRoom" resource string. ChangeList fires twice here: once for the clear and once
        /// inside AddRoom.
        /// </summary>
        public void ClearRoom() {
            if (this.ChangeList != null) {
                this.ChangeList();
            }
            lock (this) {
                foreach (LobbyRoom room in this._rooms) {
                    room.ChangeList -= OnChangeList;
                }
                this._rooms.Clear();
            }
            UIDispatcher.UIDispatch(() => {
                if (this.RoomsUI.Count > 0) {
                    this.RoomsUI.Clear();
                }
            });
            this.AddRoom(new LobbyRoom() {
                Name = ResourceManager.Instance.GetString("NewRoom"),
                IsPlaceHolder = true
            });
        }

        /// <summary>
        /// With no rooms it returns null. A null name returns the first room, which after ClearRoom
        /// is the placeholder. Any other name must match exactly one room in any letter case,
        /// otherwise the result is null.
        /// </summary>
        public LobbyRoom GetRoom(string name) {
            lock (this) {
                if (this.GetRooms().Count == 0) {
                    return null;
                }
                if (name == null) {
                    return this.GetRooms()[0];
                }
                IEnumerable<LobbyRoom> matchedRoom = (from x in this.GetRooms() where x.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x);
                if (matchedRoom.Count() == 1) {
                    return matchedRoom.First();
                }
                else {
                    return null;
                }
            }
        }

        private void OnChangeList() {
            if (this.ChangeList != null) {
                this.ChangeList();
            }
        }

        /// <summary>
        /// Takes the host as LocalMember when it hosts, otherwise as the member it connects to. It
        /// then lists the room's members that are the host or connect to it, with CanHost members
        /// first. Example: A hosts and can host, B cannot host and connects to A, C can host and
        /// connects to A, D connects elsewhere; the result is A, C, B. An unknown or duplicated
        /// room name gives an empty list.
        /// </summary>
        public List<LobbyMember> Snapshot(string room) {
            List<LobbyMember> snap = new List<LobbyMember>();
            lock (this) {
                IEnumerable<LobbyRoom> matchedRoom = (from x in this.GetRooms() where x.Name.Equals(room, StringComparison.OrdinalIgnoreCase) select x);
                if (matchedRoom.Count() == 1) {
                    LobbyMember hostMember = null;
                    if (this.LocalMember.Host) {
                        hostMember = this.LocalMember;
                    }
                    else {
                        hostMember = this.LocalMember.ConnectTo;
                    }
                    snap.AddRange((from x in matchedRoom.First().Members where (x.CanHost && (x == hostMember || x.ConnectTo == hostMember)) select x));
                    snap.AddRange((from x in matchedRoom.First().Members where (!x.CanHost && (x == hostMember || x.ConnectTo == hostMember)) select x));
                }
                return snap;
            }
        }

        /// <summary>
        /// Messages are kept only in the UI collection; there is no locked backing list for them.
        /// </summary>
        public void AddMessage(LobbyMessage message) {
            UIDispatcher.UIDispatch(() => {
                this.MessagesUI.Add(message);
            });
        }

        public void ClearMessage() {
            UIDispatcher.UIDispatch(() => {
                this.MessagesUI.Clear();
            });
        }
    }
}
