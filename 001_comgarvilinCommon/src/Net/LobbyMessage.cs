using System;


// ロビーで受信したメッセージを表現するクラスです
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーメッセージクラス
    /// </summary>
    public class LobbyMessage
    {

        // メッセージ種別
        public enum MessageType
        {
            /// <summary>
            /// Tells system messages apart from chat messages.
            /// </summary>
            System,     // システムメッセージ
            Chat        // チャットメッセージ
        }

        /// <summary>メッセージ種別</summary>
        public MessageType Type { get; set; }

        /// <summary>メッセージ</summary>
        public string Message { get; set; }
    }
}
