/*
 * A lobby client that works on the local machine without a network. Join sets up the global room
 * with the local player as the only member and host, and Bye clears that state again. Init and
 * Destroy do nothing, CreateRoom and JoinRoom report success without changing anything, and the
 * other lobby actions are empty.
 */
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using System.Linq;

using static com.garvilin.Common.Net.TcpEndPoint;

using System.Threading.Tasks;

namespace com.garvilin.Common.Net {
    public class LobbyClientLocal : LobbyClient {
        private bool _login;

        public override bool IsLogin() {
            return this._login;
        }

        /// <summary>
        /// Returns an already completed task, so callers can await it as they would a network Init.
        /// </summary>
        public override Task Init(HTTP http, string host, int port) {
            return Task.FromResult((object)null);
        }

        public override void Destroy() {
        }

        /// <summary>
        /// ClearRoom leaves the placeholder room, then the global room is added next to it. The
        /// local member is made host with no ConnectTo, so Snapshot of the global room lists the
        /// local member. _login is set only after the member has been placed in the room.
        /// </summary>
        public override void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string platform, string clientaddress, bool canhost, string ID, string server) {
            this.ClearRoom();
            this.AddRoom(new LobbyRoom() { Name = globalRoom, IsPassword = false });
            this.ClearMember();
            LocalMember = new LobbyMember() { Name = playerName, Host = true, Connect = false, Start = false, Color = color, Status = status, Info = info, Platform = platform, Address = "", ConnectTo = null, AppVersion = appVersion ,ID=ID,Server=server};
            this.AddMember(this.LocalMember);
            // Puts the only member into the global room.
            this.GetRoom(globalRoom).AddMember(this.LocalMember);
            this._login = true;
        }

        /// <summary>
        /// ClearRoom puts the placeholder room back, so even after Bye the rooms list is not empty;
        /// LocalMember becomes null.
        /// </summary>
        public override void Bye() {
            this.ClearMember();
            this.ClearRoom();
            this.LocalMember = null;
            this._login = false;
        }

        /// <summary>
        /// Always reports success without creating a room.
        /// </summary>
        public override bool CreateRoom(string roomName, string password, string message) {
            return true;
        }

        /// <summary>
        /// Always reports success without joining anything.
        /// </summary>
        public override bool JoinRoom(string roomName, string password) {
            return true;
        }

        public override void QuitRoom(string roomName) {
        }

        public override void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link) {
        }

        public override void Host(bool gallery) {
        }

        public override void Connect(string playerName, bool gallery) {
        }

        public override void GameStart() {
        }

        public override void GameOver() {
        }

        public override void Cancel() {
        }

        public override void SendMessage(string message) {
        }
    }
}
