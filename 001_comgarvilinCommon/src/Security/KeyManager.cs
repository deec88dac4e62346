using System;
using System.IO;
using System.Text;
using System.Security;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.Security
{
	/// <summary>
	/// Key Manager.
	/// </summary>
	public class KeyManager : Config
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
		// Variables:public(static)
		//============================================================
		public static KeyManager Instance {get; private set;}

		//============================================================
		// Variables:public
		//============================================================
		// Signature
		public Signature SignatureInfo {get; private set;}
		// User's Name
		public string Name {get; set;}

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public(static)
		//============================================================
		/// <summary>
		/// constructor
		/// </summary>
		static KeyManager()
		{
			// This is the single shared instance, built when the type is first used. Read still
			// has to be called to load or create the key.
			Instance = new KeyManager();
		}

		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// constructor
		/// </summary>
		public KeyManager()
			: base()
		{
			SignatureInfo = new Signature();
		}

		/// <summary>
		///読み込み
		/// </summary>
		public void Read()
		{
			string filename = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("KeyFile"));
			ConfigReaderXML reader = new ConfigReaderXML();

			try
			{
				using(StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("UTF-8")))
				{
					// A missing file just means no key has been saved yet. Other read errors are
					// logged and rethrown, so a stored key is never replaced by a new one.
					reader.Read(this, sr);
				}
			}
			catch(FileNotFoundException)
			{
				// 未作成の場合
			}
			catch(Exception e)
			{
				LogWriter.Instance.Out("KeyManager:Read:" + e.Message, LogWriter.LogLevel.typeError);
				LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.typeError);
				throw;
			}

			// キー情報の確認
			string key = GetString("Security", "Key", "");
			// If no key is stored, a new key pair is generated. It is kept only in memory until
			// Write is called.
			if(string.IsNullOrEmpty(key))
			{
				// 未作成
				SignatureInfo.CreateSignature();
			}
			else
			{
				// 取得
				SignatureInfo.Key = key;
			}

			// 名前取得
			Name = GetString("Security", "Name", "");
		}

		/// <summary>
		/// 書き込み
		/// </summary>
		public void Write()
		{
			string filename = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("KeyFile"));
			ConfigWriterXML writer = new ConfigWriterXML();

			// 書き込む情報の登録
			SetString("Security", "Key", SignatureInfo.Key);
			// The stored key holds the private part too, so the file saved by Write contains the
			// private key.
			SetString("Security", "Name", Name);

			// 保存
			string tempname = filename + ".tmp";
			using(StreamWriter sr = new StreamWriter(tempname, false, Encoding.GetEncoding("UTF-8")))
			{
				try
				{
					// The data is written to a temporary file first. If serialising fails the
					// error is logged and rethrown, and the existing key file is left untouched.
					writer.Write(this, sr);
				}
				catch(Exception e)
				{
					LogWriter.Instance.Out("KeyManager:Write:" + e.Message, LogWriter.LogLevel.typeError);
					LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.typeError);
					throw;
				}
			}
			System.IO.File.Copy(tempname, filename, true);
			System.IO.File.Delete(tempname);
		}
	}
}
