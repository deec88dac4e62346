/*
 * Gives a new createroom command on each call, so each received message is parsed into its own
 * object.
 */
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーCREATEROOMコマンドクラス
    /// </summary>
    public class LobbyCommandCreateRoomFactory : LobbyCommandFactory
    {

        /// <summary>
        /// コマンドオブジェクトを生成します。
        /// </summary>
        /// <returns>コマンドオブジェクト。</returns>
        public LobbyCommand Create()
        {
            return new LobbyCommandCreateRoom();
        }
    }
}
