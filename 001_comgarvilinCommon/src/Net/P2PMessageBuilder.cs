/*
 * Frames messages for a TCP stream: each frame is a two-byte big-endian payload length, one type
 * byte, then the payload from ToBinary. Input queues incoming bytes on the instance and cuts out
 * every complete frame. Each frame becomes a message through the static factory table keyed by
 * type. Trailing bytes of an incomplete frame and any length already read stay in _data and _size
 * for the next Input call on the same builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// P2Pメッセージの生成を行う
    /// </summary>
    public class P2PMessageBuilder
    {
        /// <summary>
        /// 入力バッファ
        /// </summary>
        Queue<byte> _data = new Queue<byte>();
        /// <summary>
        /// 処理したメッセージサイズ
        /// </summary>
        int _size = -1;

        /// <summary>
        ///  ファクトリーの追加
        /// </summary>
        /// <param name="messageType">メッセージタイプ</param>
        /// <param name="factory">ファクトリー</param>
        public static void AddFactory(int messageType, P2PMessageFactory factory)
        {
            // Dictionary.Add throws when a type is registered twice. The table is static, so
            // registrations are shared by all builders.
            _factory.Add(messageType, factory);
        }

        /// <summary>
        /// 格納しているファクトリーの一覧
        /// </summary>
        public static Dictionary<int, P2PMessageFactory> _factory = new Dictionary<int, P2PMessageFactory>();

        /// <summary>
        /// ファクトリーの取得
        /// </summary>
        /// <param name="messageType">メッセージタイプ</param>
        /// <returns>ファクトリー</returns>
        public static P2PMessageFactory GetFactory(int messageType)
        {
            // Throws KeyNotFoundException for an unregistered type, while Input silently skips
            // such frames.
            return _factory[messageType];
        }

        /// <summary>
        /// バイナリのメッセージを入力する
        /// </summary>
        /// <param name="data">バイナリデータ</param>
        /// <param name="len">データ幅</param>
        /// <returns>生成したメッセージ</returns>
        public List<P2PMessage> Input(byte[] data, int len)
        {
            List<P2PMessage> result = new List<P2PMessage>();
            for (int i = 0; i < len; i++)
            {
                _data.Enqueue(data[i]);
            }
            while (true)
            {
                // サイズの取得
                if (_size < 0)
                {
                    // A header needs three bytes (length plus type), so the length is taken only
                    // when more than two bytes are queued.
                    if (_data.Count() <= 2)
                    {
                        break;
                    }
                    _size = _data.Dequeue() << 8;
                    _size += _data.Dequeue();
                }

                // Count must exceed _size because the type byte is still queued ahead of the
                // payload. Example: a length of 10 needs at least 11 queued bytes.
                if (_data.Count() <= _size)
                {
                    // データ量が足りない場合は抜ける
                    break;
                }

                // メッセージタイプの取得
                var messageType = _data.Dequeue();

                // メッセージ
                byte[] binary = new byte[_size];
                for (int i = 0; i < _size; i++)
                {
                    binary[i] = _data.Dequeue();
                }

                // メッセージの解析
                P2PMessageFactory factory;
                // An unknown type still consumes its payload, so the stream stays aligned on the
                // next frame.
                if (!_factory.TryGetValue(messageType, out factory))
                {
                    // 未登録のメッセージタイプは読み飛ばす
                    _size = -1;
                    continue;
                }
                var message = factory.Create();
                message.FromBinary(binary, _size);
                _size = -1;

                result.Add(message);
            }
            return result;
        }

        /// <summary>
        /// メッセージを出力する
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <returns></returns>
        public byte[] Output(P2PMessage message)
        {
            var data = message.ToBinary();

            // The length field is 16 bits, so payloads must stay at or below 65535 bytes. The type
            // byte keeps only the low 8 bits of GetMessageType.
            byte[] result = new byte[(3 + data.Length)];

            result[0] = (byte)(data.Length >> 8);
            result[1] = (byte)(data.Length & 0xFF);
            result[2] = (byte)message.GetMessageType();
            data.CopyTo(result, 3);

            return result;
        }
    }
}
