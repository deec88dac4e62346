/*
 * Carries the name of an app to destroy, as a single string under the type "destroyapp".
 * ToCommands emits one entry and FromCommands reads the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーDESTROYAPPコマンドクラス
    /// </summary>
    public class LobbyCommandDestroyApp : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "destroyapp";
        }

        /// <summary>アプリ名</summary>
        public string App { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandDestroyApp()
        {
            // The empty default means an unset command still serializes to one non-null entry.
            App = "";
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
                // An empty parameter list is a protocol error. Only the first entry is used; any
                // others are ignored.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            ;
            App = commands[0];
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { App };
        }
    }
}
