using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Sound
{
    /// <summary>
    /// サウンド
    /// </summary>
    public class Sound
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Sound()
        {
        }

        /// <summary>
        /// 作成する
        /// </summary>
        /// <param name="file">ファイル</param>
        public virtual void Create(File file)
        {
        }

        /// <summary>
        /// 作成する
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="file">ファイル</param>
        /// <param name="pan">パン</param>
        public virtual void Create(File file, string name, int pan)
        {
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        public virtual void Destroy()
        {
        }

        /// <summary>
        /// 再生する
        /// </summary>
        public virtual void Play()
        {
        }
    }
}
