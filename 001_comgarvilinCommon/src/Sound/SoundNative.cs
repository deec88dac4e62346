/*
 * Plays sounds through native functions reached via CommonNative.Instance instead of the base
 * class's MediaPlayer. Create registers the file under a name taken from its file name, and Play
 * stops and then plays that name, so Create must run first. The inherited player is never created
 * here.
 */
using System.IO;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.Sound
{
	/// <summary>
	/// Native Sound.
	/// </summary>
	public class SoundNative : Sound
	{
		//============================================================
		// Constants
		//============================================================
		//============================================================
		// Constants:public
		//============================================================
		//============================================================
		// Constants:private
		//============================================================

		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:public
		//============================================================
		//============================================================
		// Variables:private
		//============================================================
		// Sound Name
		private string _name;

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// constructor
		/// </summary>
		public SoundNative()
		{
		}

		/// <summary>
		/// Create sound
		/// </summary>
		/// <param name="file">Source file</param>
		public override void Create(global::com.garvilin.Common.IO.File file)
		{
			// The name drops the folder and extension, so "C:\snd\click.wav" becomes "click".
			// Files that share a base name in different folders therefore get the same name.
			_name = Path.GetFileNameWithoutExtension(file.Name);
			// soundStop and soundPlay later receive this same name, which ties those calls to this
			// registration.
			CommonNative.Instance.Functions.soundCreate(_name, file.Name);
		}

		/// <summary>
		/// Release sound
		/// </summary>
		public override void Destroy()
		{
		}

		/// <summary>
		/// Play sound
		/// </summary>
		public override void Play()
		{
			// 必ずストップさせてから再生する。
			CommonNative.Instance.Functions.soundStop(_name);
			CommonNative.Instance.Functions.soundPlay(_name);
		}
	}
}
