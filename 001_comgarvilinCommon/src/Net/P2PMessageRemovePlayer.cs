/*
 * Leave announcement with no body of its own: the departing player's ID travels in the base
 * PlayerID field, which the base class always writes for this type.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Util;
using System.IO;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// P2P接続のプレイヤーを削除する。
    /// </summary>
    public class P2PMessageRemovePlayer : P2PMessage
    {
        /// <summary>
        /// メッセージ種類
        /// </summary>
        public const int MessageType = 2;
        public override int GetMessageType() { return MessageType; }

        protected override void ToBinary(BinaryWriter writer)
        {
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
        }
    }
}
