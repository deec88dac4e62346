/*
 * Carries a room creation request: the room name, password and message, as three positional
 * strings under "createroom". ToCommands and FromCommands use the same order, so a round trip
 * restores every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーCREATEROOMコマンドクラス
    /// </summary>
    public class LobbyCommandCreateRoom : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "createroom";
        }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>パスワード</summary>
        public string Password { get; set; }

        /// <summary>メッセージ</summary>
        public string Message { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandCreateRoom()
        {
            // The empty defaults keep all three entries non-null when the command is serialized.
            Room = "";
            Password = "";
            Message = "";
        }

        /// <summary>
        /// コマンドパラメータをセットアップします。
        /// </summary>
        /// <param Name="commands">コマンドパラメータ.</param>
        public override void FromCommands(List<string> commands)
        {
            // コマンドパラメータ数チェック
            if (commands.Count() < 3)
            {
                // Fewer than three parameters is a protocol error. A fourth or later parameter is
                // ignored.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            // Position decides meaning: index 0 is the room, index 1 the password and index 2 the
            // message.
            Room = commands[0];
            Password = commands[1];
            Message = commands[2];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { Room, Password, Message };
        }
    }
}
