/*
 * Produces a fresh cancel command on each call, empty until FromCommands fills it from received
 * parameters.
 */
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーCANCELコマンドクラス
    /// </summary>
    public class LobbyCommandCancelFactory : LobbyCommandFactory
    {
        /// <summary>
        /// コマンドオブジェクトを生成します。
        /// </summary>
        /// <returns>コマンドオブジェクト。</returns>
        public LobbyCommand Create()
        {
            return new LobbyCommandCancel();
        }
    }
}
