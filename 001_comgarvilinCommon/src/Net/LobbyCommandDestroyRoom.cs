/*
 * Carries one room name under the type "destroyroom". LobbyApp.RemoveEmptyRooms builds this
 * command with the name of each room it removes. ToCommands and FromCommands both use only the
 * first position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーDESTROYROOMコマンドクラス
    /// </summary>
    public class LobbyCommandDestroyRoom : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "destroyroom";
        }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandDestroyRoom()
        {
            // Room starts empty, so serializing an unset command yields one empty entry rather
            // than null.
            Room = "";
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
                // At least one parameter is required. Anything after the first is ignored.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            ;
            Room = commands[0];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { Room };
        }
    }
}
