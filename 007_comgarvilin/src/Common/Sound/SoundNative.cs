/*
 * Plays sounds through a native layer reached via CommonNative, which addresses each sound by the
 * name stored in _name. Create registers the file with a pan value under the given name or, when
 * the name is null, under the file name without its extension. Destroy and Play act on that same
 * name, so Create must run first. Each native call returns an integer, and a nonzero value is
 * logged as an error and otherwise ignored.
 */
using System.Runtime.InteropServices;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Sound
{
    /// <summary>
    /// サウンド
    /// </summary>
    public class SoundNative : Sound
    {
        /// <summary>
        /// サウンド名
        /// </summary>
        private string _name;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoundNative()
        {
        }

        /// <summary>
        /// サウンドの読み込み
        /// </summary>
        /// <param name="file">サウンドファイル</param>
        public override void Create(File file)
        {
            // This form uses the file name as the sound name and a pan of 0.
            Create(file, null, 0);
        }

        /// <summary>
        /// サウンドの読み込み
        /// </summary>
        /// <param name="name">サウンド名</param>
        /// <param name="file">サウンドファイル</param>
        /// <param name="pan">パン</param>
        public override void Create(File file, string name, int pan)
        {
            // 名前
            if (name != null)
            {
                _name = name;
            }
            else
            {
                // A PathName ending in "sounds/click.wav" gives the name "click", so same-named
                // files in different folders share one sound name.
                _name = System.IO.Path.GetFileNameWithoutExtension(file.PathName);
            }

            // 作成する
            var error = CommonNative.Instance.Functions.soundCreate(_name, file.PathName, pan);
            // A failed create is only logged. _name stays set, so Destroy and Play still call the
            // native layer with it.
            if (error != 0)
            {
                LogWriter.Instance.Out("SoundCreate[" + error + "]", LogWriter.LogLevel.Error);
            }
        }

        /// <summary>
        /// サウンドの破棄
        /// </summary>
        public override void Destroy()
        {
            CommonNative.Instance.Functions.soundDestroy(_name);
        }

        /// <summary>
        /// サウンド再生
        /// </summary>
        public override void Play()
        {
            // 一旦止める
            var error = CommonNative.Instance.Functions.soundStop(_name);
            // A nonzero stop result is logged but does not prevent the play call below.
            if (error != 0)
            {
                LogWriter.Instance.Out("SoundStop error [" + error + "]", LogWriter.LogLevel.Error);
            }
            // 再生する
            error = CommonNative.Instance.Functions.soundPlay(_name);
            if (error != 0)
            {
                LogWriter.Instance.Out("SoundPlay error[" + error + "]", LogWriter.LogLevel.Error);
            }
        }
    }
}
