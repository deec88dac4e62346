/*
 * Carries a request to create an app with its first room, as two positional strings under the type
 * "createapp". ToCommands writes App then Room, and FromCommands reads them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーCREATEAPPコマンドクラス
    /// </summary>
    public class LobbyCommandCreateApp : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "createapp";
        }

        /// <summary>アプリ名</summary>
        public string App { get; set; }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandCreateApp()
        {
            // The empty defaults mean serialization never adds a null entry.
            App = "";
            Room = "";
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
                // With fewer than two parameters, nothing is assigned and a protocol error is
                // thrown. Extra parameters are ignored.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            
            App = commands[0];
            Room = commands[1];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { App, Room };
        }
    }
}
