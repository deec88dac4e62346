/*
 * Creates an empty destroyapp command on each call, for incoming parameters to fill.
 */
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーDESTROYAPPコマンドクラス
    /// </summary>
    public class LobbyCommandDestroyAppFactory : LobbyCommandFactory
    {

        /// <summary>
        /// コマンドオブジェクトを生成します。
        /// </summary>
        /// <returns>コマンドオブジェクト。</returns>
        public LobbyCommand Create()
        {
            return new LobbyCommandDestroyApp();
        }
    }
}
