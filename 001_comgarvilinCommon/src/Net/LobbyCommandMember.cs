/*
 * Sends the lobby's full member list as one flat list of strings under the type "member". The
 * first entry is the number of fields per member and the second is the member count; each member's
 * fields then follow back to back. FromCommands rebuilds LobbyMember objects and links each one's
 * ConnectTo, by name, to a member parsed before it. That makes the order of members in the list
 * significant.
 */
using System;
using System.Collections.Generic;
using com.garvilin.Common.Primitive;
using System.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;            // for LobbyMember

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーMEMBERコマンドクラス
    /// </summary>
    public class LobbyCommandMember : LobbyCommand
    {

        /// <summary>メッセージタイプ</summary>
        public override string GetMessageType()
        {
            return "member";
        }

        /// <summary>参加メンバーオブジェクトコレクション</summary>
        public List<LobbyMember> Members { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LobbyCommandMember()
        {
            // Members starts empty. FromCommands appends to it, so parsing into an instance that
            // was already used keeps the earlier members.
            Members = new List<LobbyMember>();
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
                // Fewer than two entries means the two header counts are missing.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }

            // 1人分のパラメータ数
            int count = int.Parse(commands[0]);

            // メンバー人数
            int members = int.Parse(commands[1]);

            // メンバー分のパラメータ数チェック
            if (count < 14 || members < 0 || (long)members * count > commands.Count() - 2)
            {
                // The stride must be at least the 14 fields read per member, and members times
                // stride must fit in the entries after the header. The product is computed as a
                // long so it cannot overflow. For example, a stride of 14 with 2 members needs at
                // least 2 + 28 = 30 entries.
                throw new Exception(ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_ProtocolError"));
            }

            // パラメータを解析してメンバーオブジェクトを生成する
            for (int i = 0; i < members; i++)
            {
                // ゲームアプリバージョン
                string appVersion = commands[i * count + 2];

                // ゲームアプリ名
                string app = commands[i * count + 1 + 2];

                // イベントメンバー名
                string name = commands[i * count + 2 + 2];

                // イベントメンバーが所属しているルーム名
                string room = commands[i * count + 3 + 2];

                // ホスト状態
                string host = commands[i * count + 4 + 2];

                // 接続状態
                string connect = commands[i * count + 5 + 2];

                // ゲーム開始中か
                string start = commands[i * count + 6 + 2];

                // 色
                string color = commands[i * count + 7 + 2];

                // ステータス
                string status = commands[i * count + 8 + 2];

                // 接続先メンバー
                string connectTo = commands[i * count + 9 + 2];

                // 情報
                string info = commands[i * count + 10 + 2];

                // アドレス
                string address = commands[i * count + 11 + 2];

                // ホストになれるか
                string canHost = commands[i * count + 12 + 2];

                // 接続優先順位
                int order = int.Parse(commands[i * count + 13 + 2]);

                // Each member's block starts at i * count + 2, and a stride above 14 leaves the
                // extra fields unread. ConnectTo resolves only when exactly one member already
                // added has that name, ignoring case. A name that belongs to a later member, is
                // unknown or is duplicated leaves ConnectTo null.
                LobbyMember connectToMember = null;
                IEnumerable<LobbyMember> connectToList = from x in Members where x.Name.Equals(connectTo, StringComparison.OrdinalIgnoreCase) select x;
                if (connectToList.Count() == 1)
                {
                    connectToMember = connectToList.First();
                }

                // Flags are parsed by exact keyword: only "host", "connect", "start" and "true"
                // give true, and anything else gives false. Color is built from its string form.
                // The order field went through int.Parse above, which throws on non-numeric text.
                LobbyMember member = new LobbyMember()
                {
                    AppVersion = appVersion,
                    App = app,
                    Name = name,
                    Room = room,
                    Host = (host == "host"),
                    Connect = (connect == "connect"),
                    Start = (start == "start"),
                    Color = new Color(color),
                    Status = status,
                    Info = info,
                    Address = address,
                    CanHost = (canHost == "true"),
                    ConnectTo = connectToMember,
                    Order = order
                };
                Members.Add(member);
            }
        }

        /// <summary>
        /// コマンドを文字列リストに変換します。
        /// </summary>
        /// <returns>文字列リスト。</returns>
        public override List<string> ToCommands()
        {
            List<string> commands = new List<string>();
            // The stride is written as 14 to match the fields added per member below. Adding a
            // field means changing both this value and the minimum of 14 checked in FromCommands.
            commands.Add("14");
            commands.Add(Members.Count().ToString());

            foreach (LobbyMember member in Members)
            {
                commands.Add(member.AppVersion);
                commands.Add(member.App);
                commands.Add(member.Name);
                commands.Add(member.Room);
                commands.Add(member.Host ? "host" : "nothost");
                commands.Add(member.Connect ? "connect" : "notconnect");
                commands.Add(member.Start ? "start" : "notstart");
                commands.Add(member.Color.ToString());
                commands.Add(member.Status);
                // ConnectTo travels as its name, or as an empty string when it is null; the reader
                // turns the name back into a reference.
                commands.Add(member.ConnectTo != null ? member.ConnectTo.Name : "");
                commands.Add(member.Info);
                commands.Add(member.Address);
                commands.Add(member.CanHost ? "true" : "false");
                commands.Add(member.Order.ToString());
            }

            return commands;
        }
    }
}
