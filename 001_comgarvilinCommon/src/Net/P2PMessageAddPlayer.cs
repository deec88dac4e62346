/*
 * Join announcement that carries name, color and version after the base PlayerID. The reader
 * accepts older, shorter payloads by reading color and version only when the length shows more
 * bytes remain.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Primitive;
using System;
using System.IO;
using System.Text;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// P2P接続のプレイヤーを追加する。
    /// </summary>
    public class P2PMessageAddPlayer : P2PMessage
    {
        /// <summary>
        /// メッセージ種類
        /// </summary>
        public const int MessageType = 1;
        public override int GetMessageType() { return MessageType; }

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string PlayerName { get; set; }

        /// <summary>
        /// プレイヤー色
        /// </summary>
        public Color PlayerColor { get; set; }

        /// <summary>
        /// バージョン
        /// </summary>
        public int Version { get; set; }

        protected override void ToBinary(BinaryWriter writer)
        {
            StreamHelper.PutString(writer, this.PlayerName);
            StreamHelper.PutString(writer, this.PlayerColor.ToString());
            StreamHelper.PutInt(writer, this.Version);
        }
        protected override void FromBinary(BinaryReader reader, int len)
        {
            // offset estimates the bytes consumed so far. It starts at 74 and grows by 2 per name
            // character. Example: the name "Alice" gives 84, so color is read only if len exceeds
            // 84; offset then becomes 96, and the version is read only if len exceeds 96.
            var offset = 74; // 基本セット 74Byte

            this.PlayerName = StreamHelper.GetString(reader);
            offset += (this.PlayerName.Length * 2); // string = len(1) + char(n) * 2 単純に文字*2では計算できない

            var color = "000000";
            if (len > offset) // 旧バージョン用
            {
                color = StreamHelper.GetString(reader);
                offset += 12;
            }
            // Without a color in the payload, the player gets the "000000" default.
            this.PlayerColor = new Color(color);

            var version = 0;
            if (len > offset) // 旧バージョン用
            {
                version = StreamHelper.GetInt(reader);
            }
            this.Version = version;
        }
    }
}
