/*
 * Holds one application's shared lobby state on the server: its joined members, its rooms, and a
 * table of registered users whose names match regardless of case. The constructor seeds the room
 * list with one eternal room named after RoomName, and RemoveEmptyRooms never removes that room.
 * Every add and remove method changes its list under a lock on the instance, so these methods can
 * be called from several connection threads. Lobby must be set before RemoveEmptyRooms runs,
 * because that method sends its destroy notices through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Resource;

// サーバーでクライアントを管理するためのクラスです。
namespace com.garvilin.Common.Net
{
    /// <summary>アプリオブジェクト</summary>
    public class LobbyApp : App
    {

        /// <summary>ロビーオブジェクト</summary>
        public LobbyServer Lobby { get; set; }

        /// <summary>アプリに参加しているメンバーオブジェクト</summary>
        public List<LobbyMember> Members { get; set; }

        /// <summary>アプリに参加しているルームリストオブジェクト</summary>
        public List<LobbyRoom> Rooms { get; set; }

        /// <summary>パスワード付きで登録された名前。大文字小文字を区別しない</summary>
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param Name="Name">アプリ名.</param>
        /// <param Name="publicApp">公開ゲーム.</param>
        /// <param Name="roomName">ルーム名.</param>
        /// <param Name="message">ゲーム定義文字列.</param>
        public LobbyApp(string name, bool publicApp, string roomName, Dictionary<string, string> message)
        {
            // The lists are created first so that the AddRoom call below has a list to add to.
            Members = new List<LobbyMember>();
            Rooms = new List<LobbyRoom>();
            Name = name;
            PublicApp = publicApp;
            RoomName = roomName;
            Message = message;

            // ルームを1つ作る
            AddRoom(new LobbyRoom()
            {
                Name = RoomName,
                IsEternal = true
            });
        }

        /// <summary>
        /// メンバーオブジェクトを追加します。
        /// </summary>
        /// <param Name="member">メンバーオブジェクト。</param>
        public void AddMember(LobbyMember member)
        {
            // Adding a member that is already in the list, by the list's default equality, does
            // nothing, so repeated joins leave a single entry.
            lock (this)
            {
                if (!Members.Contains(member))
                {
                    Members.Add(member);
                }
            }
        }

        /// <summary>
        /// メンバーオブジェクトを削除します。
        /// </summary>
        /// <param Name="member">メンバーオブジェクト。</param>
        public void RemoveMember(LobbyMember member)
        {
            lock (this)
            {
                if (Members.Contains(member))
                {
                    // The member is taken out of every room that holds it before it leaves the app
                    // list, so no room keeps a member the app no longer has.
                    foreach (LobbyRoom room in Rooms)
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


        /// <summary>
        /// ルームオブジェクトを追加します。
        /// </summary>
        /// <param Name="room">ルームオブジェクト。</param>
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

        /// <summary>
        /// ルームオブジェクトを削除します。
        /// </summary>
        /// <param Name="room">ルームオブジェクト。</param>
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

        /// <summary>
        /// 空のルームを削除します。
        /// </summary>
        /// <param Name="member">メンバーオブジェクト。</param>
        public void RemoveEmptyRooms(LobbyMember member)
        {
            // Rooms are gathered under the lock and removed afterwards, one by one, through
            // RemoveRoom. Changing Rooms while it is being enumerated would throw.
            List<LobbyRoom> removeRooms = new List<LobbyRoom>();

            lock (this)
            {
                // メンバー数が0人、且つ、常設ではないルームを遅れリストに入れる
                foreach (LobbyRoom room in Rooms)
                {
                    // Only rooms that are empty and not eternal qualify. For example, the
                    // constructor's room stays even with zero members.
                    if (room.Members.Count() == 0 && !room.IsEternal)
                    {
                        removeRooms.Add(room);
                    }
                }
            }

            // 遅れリストにあるルームを削除する
            foreach (LobbyRoom removeRoom in removeRooms)
            {
                // The destroy command carrying the room's name is sent through Lobby, together
                // with member, before the room leaves the list.
                Lobby.SendToApp
                (
                    member,
                    new LobbyCommandDestroyRoom()
                    {
                        Room = removeRoom.Name
                    }
                );

                // This removal takes the lock again through RemoveRoom.
                RemoveRoom(removeRoom);
            }
        }
    }
}
