/*
 * A ping command of type "p" with no parameters. ToCommands returns an empty list and FromCommands
 * ignores whatever it is given, so the command carries only its type.
 */
using System.Collections.Generic;


namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーPINGコマンドクラス
    /// </summary>
    public class LobbyCommandPing : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "p";
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandPing()
        {
        }

        /// <summary>
        /// コマンドパラメータをセットアップします。
        /// </summary>
        /// <param Name="commands">コマンドパラメータ.</param>
        public override void FromCommands(List<string> commands)
        {
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            // A new empty list is returned on each call, so a caller may add to it without
            // changing later results.
            return new List<string>();
        }
    }
}
