/*
 * Holds a lobby client's local picture of members, rooms and messages for the concrete clients
 * derived from it to fill. Each collection exists twice: a plain list changed under a lock on the
 * instance, and an ObservableCollection for the UI that is changed inside UIDispatcher.UIDispatch,
 * so the UI copy may trail the list. Lookups by name ignore letter case and give null unless
 * exactly one entry matches. Command handlers are kept per command name in CallbackTable, and the
 * session operations such as Join, Bye and Connect are left abstract.
 */
using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace com.garvilin.Common.Net
{
    public abstract class LobbyClient
    {
        // 自分(Host or Connect)
        public LobbyMember LocalMember { get; set; }

        // ロビーキャラクタ（UI）
        public ObservableCollection<LobbyMember> MembersUI { get; set; }
        /// <summary>
        /// GetMembers returns this same list, not a copy.
        /// </summary>
        public List<LobbyMember> _members = new List<LobbyMember>();
        public List<LobbyMember> GetMembers() { return _members; }
        /// <summary>
        /// Adds without a duplicate check; the UI collection gets the member only when the
        /// dispatched action runs.
        /// </summary>
        public void AddMember(LobbyMember member) { lock (this) {_members.Add(member);} UIDispatcher.UIDispatch(() => { MembersUI.Add(member); }); }
        public void RemoveMember(LobbyMember member) { lock (this) { _members.Remove(member); } UIDispatcher.UIDispatch(() => { MembersUI.Remove(member); }); }
        public void ClearMember() { lock (this) { _members.Clear(); } UIDispatcher.UIDispatch(() => { MembersUI.Clear(); }); }

        // ロビールーム（UI）
        public ObservableCollection<LobbyRoom> RoomsUI { get; set; }
        public List<LobbyRoom> _rooms = new List<LobbyRoom>();
        public List<LobbyRoom> GetRooms() { return _rooms; }
        /// <summary>
        /// Same pattern as the member list: the plain list changes at once under the lock, and the
        /// UI collection changes later on the UI dispatcher.
        /// </summary>
        public void AddRoom(LobbyRoom room) { lock (this) { _rooms.Add(room); } UIDispatcher.UIDispatch(() => { RoomsUI.Add(room); }); }
        public void RemoveRoom(LobbyRoom room) { lock (this) { _rooms.Remove(room); } UIDispatcher.UIDispatch(() => { RoomsUI.Remove(room); }); }
        public void ClearRoom() { lock (this) { _rooms.Clear(); } UIDispatcher.UIDispatch(() => { RoomsUI.Clear(); }); }

        // ロビーメッセージ
        public ObservableCollection<LobbyMessage> MessagesUI { get; set; }
        /// <summary>
        /// Messages have no plain list; they exist only in the UI collection.
        /// </summary>
        public void AddMessage(LobbyMessage message) { UIDispatcher.UIDispatch(() => { MessagesUI.Add(message); }); }
        public void ClearMessage() { UIDispatcher.UIDispatch(() => { MessagesUI.Clear(); }); }

        // エラーコールバック
        public ErrorCallback OnError;
        /// <summary>
        /// OnError carries an error text; it is a public field, so it is null until something is
        /// assigned to it.
        /// </summary>
        public delegate void ErrorCallback(string message);

        /// <summary>
        /// Creates the callback table and the UI collections that the Add, Remove and Clear methods
        /// write to.
        /// </summary>
        public LobbyClient()
        {
            CallbackTable = new Dictionary<string,List<CommandDelegate>>();

            MembersUI = new ObservableCollection<LobbyMember>();
            RoomsUI = new ObservableCollection<LobbyRoom>();
            MessagesUI = new ObservableCollection<LobbyMessage>();
           
        }

        /// <summary>
        /// The first registration for a command creates its list; registering the same delegate
        /// again for that command is ignored, so each delegate appears at most once per command.
        /// </summary>
        public virtual void AddCallback(string command, CommandDelegate callback)
        {
            if (!CallbackTable.ContainsKey(command))
            {
                CallbackTable.Add(command, new List<CommandDelegate>());
            }
            if (!CallbackTable[command].Contains(callback))
            {
                CallbackTable[command].Add(callback);
            }
        }

        /// <summary>
        /// 指定したnameを持つメンバーを返す
        /// 一致したメンバーが無いか、複数個見つかったらnullを返す
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public LobbyMember GetMember(string name)
        {
            // Example: members Ann and ANN both match "ann", so Count is 2 and null is returned.
            var list = GetMembers().Where(x => { return x.Name.Equals(name, StringComparison.OrdinalIgnoreCase); });
            if (list.Count() == 1)
            {
                return list.First();
            }
            return null;
        }

        /// <summary>
        /// 指定したnameを持つルームを返す。
        /// 無名の場合は先頭を返す
        /// 一致したルームが無いか、複数個見つかったらnullを返す
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public LobbyRoom GetRoom(string name)
        {
            if (GetRooms().Count == 0)
            {
                return null;
            }            
            // A null name picks the first room in list order rather than searching by name.
            if (name == null)
            {
                return GetRooms()[0];
            }
            var list = GetRooms().Where(x => { return x.Name.Equals(name, StringComparison.OrdinalIgnoreCase); });
            if (list.Count() == 1)
            {
                return list.First();
            }
            return null;
        }

        /// <summary>
        /// 指定したルームのメンバーを返す。
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public List<LobbyMember> Snapshot(string room)
        {
            // The list stays empty when the room name matches no room or more than one.
            var list = new List<LobbyMember>();
            lock (this)
            {
                var roomList = GetRooms().Where(x => { return x.Name.Equals(room, StringComparison.OrdinalIgnoreCase); });
                if (roomList.Count() == 1)
                {
                    // LocalMember must be set: a host uses itself, and a connected client uses the
                    // member it connects to.
                    LobbyMember hostMember = null;
                    // ホストメンバーを特定
                    if (LocalMember.Host)
                    {
                        hostMember = LocalMember;
                    }
                    else
                    {
                        hostMember = LocalMember.ConnectTo;
                    }
                    // Only the host and members connected to it are kept, those that can host
                    // listed before those that cannot, each group in the room's own order.
                    // Example: host H without CanHost, A with CanHost and B without, both
                    // connected to H, and C connected elsewhere give A, H, B.
                    list.AddRange(roomList.First().Members.Where(x => { return x.CanHost && (x == hostMember || x.ConnectTo == hostMember); }));
                    list.AddRange(roomList.First().Members.Where(x => { return !x.CanHost && (x == hostMember || x.ConnectTo == hostMember); }));
                }
                return list;
            }
        }

        /// <summary>
        /// Handlers in CallbackTable have this shape and receive the command.
        /// </summary>
        public delegate bool CommandDelegate(LobbyCommand command);
        public Dictionary<string, List<CommandDelegate>> CallbackTable { get; set; }

        public abstract bool IsLogin();
        public abstract Task Init(HTTP http, string host, int port);
        public abstract void Destroy();

        // ロビーサーバーに入室
        // 入室してないとその他のメソッドは動作しない
        // 最初はルームは globalRoom のみで存在する
        // globalRoom はパスワードは持たない

        // appName・・・リモートアプリケーションの名称、公認ID
        // globalRoom・・・最初に入るルームの名称
        // appVersion・・・リモートアプリケーションのバージョン
        // createUser・・・ユーザーアカウントがまだ作成されていない場合作成するならtrue
        // playerName・・・メンバーリストに表示される名称、たんなるデータなので未入力(NULL)でも可 （会員制アプリでは）ユーザーアカウント名にも使われる
        // playerPassword・・・作成する（またはログイン）ユーザーアカウントのパスワード
        // キャラクタ色

        // clientaddress・・・クライアントのIPアドレス（グローバルIP or LANローカルIP）
        // canhost・・・ルームのメンバーをローカル接続するときにホストになれる 回線状況を判定する
        public abstract void Join(bool createApp, string appName, string globalRoom, string appVersion, bool createUser, string playerName, string playerPassword, Color color, string status, string info, string link, string clientaddress, bool canhost);

        // ロビーサーバーから退室
        public abstract void Bye();

        // globalRoomに対するホストになる
        // roomNameは任意の文字列
        // パスワードは任意
        public abstract bool CreateRoom(string roomName, string password, string message);

        // roomNameに参加する
        // パスワードは任意
        public abstract bool JoinRoom(string roomName, string password);

        // roomNameから退室する
        // roomName は必ず globalRoom と違うルーム名を指定する
        public abstract void QuitRoom(string roomName);

        // パラメータを変更する
        public abstract void Change(string gameVersion, string oldPlayerName, string newPlayerName, string playerPassword, Color color, string status, string info, string link);

        // ホストとして待機
        public abstract void Host();

        // ホストに接続する
        public abstract void Connect(string playerName);

        // ゲーム開始（ホストのみ）
        public abstract void GameStart();

        // ゲーム終了
        public abstract void GameOver();

        // 処理のキャンセル要求
        public abstract void Cancel();
        
        // メッセージ送信
        public abstract void SendMessage(string message);        
    }
}
