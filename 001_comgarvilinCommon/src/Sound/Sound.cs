/*
 * Plays a sound file through a WPF MediaPlayer. Create must run before Play, because Play uses the
 * player that Create builds. Destroy does nothing, and SoundNative overrides these methods to use
 * native functions instead.
 */
using System;
using com.garvilin.Common.IO;
using System.Windows.Media;

namespace com.garvilin.Common.Sound
{
	/// <summary>
	/// Sound.<br />
	/// <br />
	/// ※サウンドデータは2010/5/22現在WAVのみ対応しています。<br />
	/// </summary>
	public class Sound
	{
		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:private
		//============================================================
		// MediaPlayer
		private MediaPlayer _player;

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// コンストラクタ<br />
		/// 何もしません。<br />
		/// 初期化はCreateで行います。
		/// </summary>
		public Sound()
		{
		}

		/// <summary>
		/// ソース初期化<br />
		/// </summary>
		/// <param name="file">ソース(ファイル名)</param>
		public virtual void Create(File file)
		{
			_player = new MediaPlayer();
			_player.Open(new Uri("file:///" + file.Name));
		}

		/// <summary>
		/// ソース開放<br />
		/// </summary>
		public virtual void Destroy()
		{
		}

		/// <summary>
		/// サウンド再生<br />
		/// </summary>
		public virtual void Play()
		{
			// Stop resets the position to the start, so repeated Play calls restart the sound
			// rather than resuming it.
			_player.Stop();
			_player.Play();
		}
	}
}
