/*
 * Base of the P2P message types. ToBinary and FromBinary wrap a subclass's fields with an optional
 * leading PlayerID, and P2PMessageBuilder adds the length and type header. The PlayerID is written
 * and read when ApplicationVersion's P2PMessagePlayerID setting is on, or when the message is an
 * AddPlayer or RemovePlayer. Both peers must therefore agree on that setting for the other message
 * types to parse.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Util;
using System.IO;
using System.Text;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// 基本メッセージ
    /// </summary>
    public class P2PMessage
    {
        /// <summary>
        /// メッセージの種類を取得する。
        /// </summary>
        /// <returns>メッセージタイプ</returns>
        public virtual int GetMessageType()
        {
            // Subclasses override this with the type value the builder writes into the header and
            // uses to look up factories.
            return -1;
        }

        /// <summary>
        ///  発送客
        /// </summary>
        public string PlayerID { get; set; }

        /// <summary>
        /// バイナリデータに変換する
        /// </summary>
        /// <returns>バイナリ</returns>
        public byte[] ToBinary()
        {
            using (var ms = new MemoryStream())
            {
                var bw = new BinaryWriter(ms);
                // This condition must stay identical to the one in FromBinary, or every field
                // after the ID is misread.
                if (ApplicationVersion.Instance.P2PMessagePlayerID()
                    || this is P2PMessageAddPlayer
                    || this is P2PMessageRemovePlayer )
                {
                   StreamHelper.PutString(bw, this.PlayerID);
                }

                this.ToBinary(bw);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// バイナリデータから変換する
        /// </summary>
        /// <param name="data">バイナリデータ</param>
        /// <param name="len">バイト数</param>
        public void FromBinary(byte[] data, int len)
        {
            using (var ms = new MemoryStream(data, 0, len))
            {
                var br = new BinaryReader(ms);

                if (ApplicationVersion.Instance.P2PMessagePlayerID()
                    || this is P2PMessageAddPlayer
                    || this is P2PMessageRemovePlayer)
                {
                    this.PlayerID = StreamHelper.GetString(br);
                }

                // The subclass receives the full payload length, including the PlayerID bytes
                // already consumed.
                this.FromBinary(br, len); // バイナリの取得
            }
        }

        /// <summary>
        /// バイナリ変換(派生クラスで処理するために仮想関数)
        /// </summary>
        /// <param name="writer">バイナリーライター</param>
        virtual protected void ToBinary(BinaryWriter writer)
        {
        }

        /// <summary>
        /// バイナリ格納(派生クラスで処理するために仮想関数)
        /// </summary>
        /// <param name="reader">バイナリリーダー</param>
        /// <param name="len">バイト数</param>
        protected virtual void FromBinary(BinaryReader reader, int len)
        {
        }
    }

}
