/*
 * Carries a request to join a room: the room name, member name and password, as three positional
 * strings under "joinroom". FromCommands reads in exactly the order ToCommands writes, so the
 * password sits at index 2 on both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーJOINROOMコマンドクラス
    /// </summary>
    public class LobbyCommandJoinRoom : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "joinroom";
        }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>プレイヤー名</summary>
        public string MemberName { get; set; }

        /// <summary>パスワード</summary>
        public string Password { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandJoinRoom()
        {
            // The empty defaults keep all three entries non-null when the command is sent.
            Room = "";
            MemberName = "";
            Password = "";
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
                // Fewer than three parameters is a protocol error. Any parameters beyond the third
                // are ignored.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }

            // The fields are assigned only after the count check passes, so a rejected message
            // leaves the defaults intact.
            Room = commands[0];
            MemberName = commands[1];
            Password = commands[2];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { Room, MemberName, Password };
        }
    }
}
