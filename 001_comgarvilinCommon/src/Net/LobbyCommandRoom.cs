/*
 * Sends the room list under the type "room". The list holds a room count, then for each room a
 * field count followed by that many fields. Only the first two fields are used: the name and a
 * password flag. Because each room carries its own field count, FromCommands can skip any fields
 * past the two it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;            // for LobbyRoom

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーROOMコマンドクラス
    /// </summary>
    public class LobbyCommandRoom : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "room";
        }

        /// <summary>ルームオブジェクト</summary>
        public List<LobbyRoom> Rooms { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandRoom()
        {
            Rooms = new List<LobbyRoom>();
        }

        /// <summary>
        /// コマンドパラメータをセットアップします。
        /// </summary>
        /// <param Name="commands">コマンドパラメータ.</param>
        public override void FromCommands(List<string> commands)
        {
            // コマンドパラメータ数チェック
            if (commands.Count() < 1)
            {
                // An empty list lacks even the room count. A count of zero or less parses as no
                // rooms.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }

            // ルーム数
            int roomCount = int.Parse(commands[0]);

            // コマンド取得カウンタ
            int commonsCount = 1;

            // 取得したルーム数分繰り返す
            for (int i = 0; i < roomCount; i++)
            {
                // 作成
                LobbyRoom room = new LobbyRoom();

                // フィールド数
                if (commonsCount >= commands.Count())
                {
                    // Running out of entries before reaching a room's field count is a protocol
                    // error.
                    throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
                }
                int fieldcount = int.Parse(commands[commonsCount]);
                commonsCount++;

                // フィールド数チェック
                if (fieldcount < 2 || fieldcount > commands.Count() - commonsCount)
                {
                    // Each room needs at least its two known fields and no more fields than there
                    // are entries left. For example, with ["1","3","lobby","ON","x"], commonsCount
                    // is 2 after reading the 3, and 3 <= 5 - 2, so the room passes.
                    throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
                }

                // 次回の取得開始場所
                int nextCommandPos = commonsCount + fieldcount;

                // ルーム名
                room.Name = commands[commonsCount];
                commonsCount++;

                // パスワードON/OFF
                room.IsPassword = (commands[commonsCount] == "ON");
                // Jumping to the saved position skips any fields past the second, such as "x"
                // above, so the next room starts at index 5.
                commonsCount = nextCommandPos;

                // ルームオブジェクトを追加する
                Rooms.Add(room);
            }
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            List<string> commands = new List<string>();
            commands.Add(Rooms.Count().ToString());
            foreach (LobbyRoom lobbyRoom in Rooms)
            {
                // The field count is always written as 2, for the name and the flag. The flag is
                // "ON" when the room's Password is not empty, and the reader sets IsPassword from
                // "ON".
                commands.Add((2).ToString());
                commands.Add(lobbyRoom.Name);
                commands.Add((lobbyRoom.Password.Equals("")) ? "OFF" : "ON");
            }
            return commands;
        }
    }
}
