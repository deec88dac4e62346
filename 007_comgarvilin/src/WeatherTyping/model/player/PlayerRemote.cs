using com.garvilin.WeatherTyping.model.word;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// リモートプレイヤー
    /// </summary>
    public class PlayerRemote : Player
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public PlayerRemote() : base()
        {
            //リモート固定
            Kind = PlayerKind.Remote;
        }

        /// <summary>
        /// オーダー
        /// </summary>
        public override string Order
        {
            get
            {
                //IDをそのまま返却
                return ID;
            }
            set
            {
                //代入しない。
            }
        }

        /// <summary>
        /// 種類名取得
        /// </summary>
        /// <returns>種類名</returns>
        public override string GetKindName()
        {
            //未定義
            return "Remote Player";
        }
    }
}
