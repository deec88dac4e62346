/*
 * Error frame of type 255 carrying a text and a Destination; the host sends it to refuse a player.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Util;
using System.IO;
using System.Text;

namespace com.garvilin.Common.Net
{
    /// <summary>
    ///  P2P通信中のエラー
    /// </summary>
    public class P2PMessageError : P2PMessage
    {
        /// <summary>
        /// メッセージ種類
        /// </summary>
        public const int MessageType = 255;

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 送信先
        /// </summary>
        public string Destination { get; set; }

        public override int GetMessageType() { return P2PMessageError.MessageType; }

        protected override void ToBinary(BinaryWriter writer)
        {
            // バイナリデータの作成
            StreamHelper.PutString(writer, Message);
            // Destination is always written, as an empty string when null. FromBinary reads it
            // only when the P2PMessagePlayerID setting is on; otherwise the trailing field is left
            // unread.
            StreamHelper.PutString(writer, Destination ?? "");
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
            // メッセージ
            Message = StreamHelper.GetString(reader);
            if ( ApplicationVersion.Instance.P2PMessagePlayerID() )
            {
                Destination = StreamHelper.GetString(reader);
            }
        }
    }
}
