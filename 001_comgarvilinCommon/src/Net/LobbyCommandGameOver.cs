/*
 * Marks the end of a game for one member of one room, sent as "gameover" with the room name
 * followed by the member name. FromCommands reads in the same order ToCommands writes, so a round
 * trip keeps both values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーGAMEOVERコマンドクラス
    /// </summary>
    public class LobbyCommandGameOver : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "gameover";
        }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>メンバー名</summary>
        public string MemberName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandGameOver()
        {
            // The empty defaults keep the two serialized entries non-null.
            Room = "";
            MemberName = "";
        }

        /// <summary>
        /// コマンドパラメータをセットアップします。
        /// </summary>
        /// <param Name="commands">コマンドパラメータ.</param>
        public override void FromCommands(List<string> commands)
        {
            // コマンドパラメータ数チェック
            if (commands.Count() < 2)
            {
                // Fewer than two parameters is a protocol error, and the fields are left
                // unchanged.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            ;
            Room = commands[0];
            MemberName = commands[1];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { Room, MemberName };
        }
    }
}
