/*
 * Creates a new parameterless ping command on each call.
 */
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーPINGコマンドクラス
    /// </summary>
    public class LobbyCommandPingFactory : LobbyCommandFactory
    {

        /// <summary>
        /// コマンドオブジェクトを生成します。
        /// </summary>
        /// <returns>コマンドオブジェクト。</returns>
        public LobbyCommand Create()
        {
            return new LobbyCommandPing();
        }
    }
}
