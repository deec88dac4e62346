/*
 * Serves a lobby without any server: Join builds a one-room, one-member lobby in memory with the
 * local player as host, and Bye empties it again. Init completes at once and every other operation
 * does nothing, with CreateRoom and JoinRoom always reporting success. Only Join sets the login
 * flag and only Bye clears it.
 */
using com.garvilin.Common.Primitive;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.Common.Net
{
    // 会員制ではないローカル接続を行うクライアント
    public class LobbyClientLocal : LobbyClient
    {
        /// <summary>
        /// Reported by IsLogin; true from Join until Bye.
        /// </summary>
        private bool _login;

        public override bool IsLogin()
        {
            return _login;
        }

        public override Task Init(HTTP http, string host, int port)
        {
            // Returns an already completed task, so awaiting callers continue at once.
            return Task.FromResult<object>(null);
        }

        public override void Destroy()
        {
        }
        public override void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string link, string clientaddress, bool canhost)
        {
            // Of the arguments, only globalRoom, appVersion, playerName, color, status and info
            // are used; the rest are ignored.
            ClearRoom();
            AddRoom(new LobbyRoom() { Name = globalRoom, IsPassword = false });

            ClearMember();
            LocalMember = new LobbyMember() { Name = playerName, Host = true, Connect = false, Start = false, Color = color, Status = status, Info = info, Address = "", ConnectTo = null, AppVersion=appVersion};
            AddMember(LocalMember);

            // Right after the clears, the first room and the first member are the global room and
            // LocalMember, so this puts the player into the global room.
            GetRooms().First().AddMember(GetMembers().First());

            _login = true;
        }
        public override void Bye()
        {
            // データのリフレッシュのみ
            ClearMember();
            ClearRoom();
            LocalMember = null;
            _login = false;
        }

        // ルームを作る
        public override bool CreateRoom(string roomName, string password, string message)
        {
            // 何もしない
            return true;
        }

        // ルームに入る
        public override bool JoinRoom(string roomName, string password)
        {
            // 何もしない
            return true;
        }

        // ルームから出る
        public override void QuitRoom(string roomName)
        {
            // 何もしない
        }

        public override void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link)
        {
            // 何もしない
        }

        public override void Host()
        {
            // 何もしない
        }

        public override void Connect(string playerName)
        {
            // 何もしない
        }

        public override void GameStart()
        {
            // 何もしない
        }

        public override void GameOver()
        {
            // 何もしない
        }

        public override void Cancel()
        {
            // 何もしない
        }

        public override void SendMessage(string message)
        {
            // 何もしない
        }

    }
}
