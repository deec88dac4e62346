/*
 * Creates a new gamestart command on each call; it stays empty until FromCommands runs.
 */
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーGAMESTARTコマンドクラス
    /// </summary>
    public class LobbyCommandGameStartFactory : LobbyCommandFactory
    {

        /// <summary>
        /// コマンドオブジェクトを生成します。
        /// </summary>
        /// <returns>コマンドオブジェクト。</returns>
        public LobbyCommand Create()
        {
            return new LobbyCommandGameStart();
        }
    }
}
