/*
 * Declares a factory that creates a new outgoing lobby command on each call.
 */
namespace com.garvilin.Common.Net {
    public interface LobbyCommandFactory {
        /// <summary>
        /// 新しい送信データを作成する
        /// </summary>
        /// <returns>新しい送信データ</returns>
        LobbyCommand Create();
    }
}
