using System.Collections.Generic;
using Microsoft.Win32;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// アプリケーション情報
	/// </summary>
	public class App
	{
		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:public
		//============================================================
		// アプリケーション名
		public string Name {get; set;}
		// 部屋名
		public string RoomName {get; set;}
		// メッセージ
		public Dictionary<string, string> Message {get; set;}
		// 公開サーバーで登録するか
		public bool PublicApp {get; set;}

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// constructor
		/// </summary>
		public App()
		{
		}
	}
}
