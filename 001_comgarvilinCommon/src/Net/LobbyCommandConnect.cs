/*
 * Carries a connect request between two members of a room. Its fields are the sender host, the
 * room, both member names, the target address and a connection order. The six fields go out as
 * strings in a fixed order, and FromCommands reads them back by position, so both methods must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Resource;


namespace com.garvilin.Common.Net
{

    /// <summary>
    /// ロビーCONNECTコマンドクラス
    /// </summary>
    public class LobbyCommandConnect : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "connect";
        }

        /// <summary>メッセージ送信元アドレス</summary>
        public string Host { get; set; }

        /// <summary>ルーム名</summary>
        public string Room { get; set; }

        /// <summary>プレイヤー名（自分）</summary>
        public string MemberFrom { get; set; }

        /// <summary>プレイヤー名（相手）</summary>
        public string MemberTo { get; set; }

        /// <summary>アドレス（相手）</summary>
        public string AddressTo { get; set; }

        /// <summary>接続優先順番</summary>
        public int Order { get; set; }

        // コンストラクタ
        public LobbyCommandConnect()
        {
            // All strings start empty and Order starts at zero, so an unset command still
            // serializes to six non-null entries.
            Host = "";
            Room = "";
            MemberFrom = "";
            MemberTo = "";
            AddressTo = "";
            Order = 0;
        }

        /// <summary>
        /// コマンドパラメータをセットアップします。
        /// </summary>
        /// <param Name="commands">コマンドパラメータ.</param>
        public override void FromCommands(List<string> commands)
        {
            // コマンドパラメータ数チェック
            if (commands.Count() < 6)
            {
                // Fewer than six parameters is a protocol error; the check keeps every index below
                // in range.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }
            ;
            Host = commands[0];
            Room = commands[1];
            MemberFrom = commands[2];
            MemberTo = commands[3];
            AddressTo = commands[4];
            // Order must be a decimal integer. Otherwise int.Parse throws FormatException, or
            // OverflowException for a value past the int range.
            Order = int.Parse(commands[5]);
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            return new List<string>() { Host, Room, MemberFrom, MemberTo, AddressTo, Order.ToString() };
        }
    }
}
