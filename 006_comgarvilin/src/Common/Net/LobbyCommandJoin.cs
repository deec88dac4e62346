using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// 参加コマンドファクトリ
	/// </summary>
	public class LobbyCommandJoinFactory : LobbyCommandFactory
	{
		/// <summary>
		/// 参加コマンド生成
		/// </summary>
		/// <returns>参加コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandJoin();
		}
	}

	/// <summary>
	/// 参加コマンド
	/// </summary>
	public class LobbyCommandJoin : LobbyCommand
	{
		/// <summary>
		/// バージョン
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// アプリケーションバージョン
		/// </summary>
		public string AppVersion { get; set; }
		
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string AppName { get; set; }
		
		/// <summary>
		/// メンバー名
		/// </summary>
		public string MemberName { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// 色
		/// </summary>
		public Color Color { get; set; }
		
		/// <summary>
		/// 状態
		/// </summary>
		public string Status { get; set; }
		
		/// <summary>
		/// 情報
		/// </summary>
		public string Info { get; set; }
		
		/// <summary>
		/// リンク
		/// </summary>
		public string Link { get; set; }
		
		/// <summary>
		/// アドレス
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// ホスト可能か
		/// </summary>
		public bool CanHost { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandJoin()
		{
			Version		= "";
			AppVersion	= "";
			AppName		= "";
			MemberName	= "";
			Password	= "";
			
			Color		= new Color(0, 0, 0);
			Status		= "";
			Info		= "";
			Link		= "";
			Address		= "";
			
			CanHost		= false;
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "join";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Eleven fields are required: five strings, the color, four strings and the host flag.
			if (commands.Count() < 11) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Version		= commands[0];
			AppVersion	= commands[1];
			AppName		= commands[2];
			MemberName	= commands[3].Replace("\t", "    ");
			Password	= commands[4];
			
			// The color travels as the text produced by Color.ToString(), and the Color string
			// constructor reads it back.
			Color 		= new Color(commands[5]);
			Status		= commands[6];
			Info		= commands[7];
			Link		= commands[8];
			Address		= commands[9];
			
			// Only the exact text "true" sets CanHost; any other value, including "True", reads as
			// false.
			CanHost		= commands[10] == "true";
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// CanHost is written as lowercase "true" or "false" so the exact comparison in
			// FromCommands succeeds.
			return new List<string>() { Version, AppVersion, AppName, MemberName, Password, Color.ToString(), Status, Info, Link, Address, CanHost ? "true" : "false" };
		}	
	}
}
