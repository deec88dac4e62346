using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// 変更コマンドファクトリ
	/// </summary>
	public class LobbyCommandChangeFactory : LobbyCommandFactory
	{
		/// <summary>
		/// 変更コマンド生成
		/// </summary>
		/// <returns>変更コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandChange();
		}
	}

	/// <summary>
	/// 変更コマンド
	/// </summary>
	public class LobbyCommandChange : LobbyCommand
	{
		/// <summary>
		/// アプリケーションバージョン
		/// </summary>
		public string AppVersion { get; set; }
		
		/// <summary>
		/// 変更前メンバー名
		/// </summary>
		public string OldName { get; set; }
		
		/// <summary>
		/// 変更後メンバー名
		/// </summary>
		public string NewName { get; set; }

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
		/// コンストラクタ
		/// </summary>
		public LobbyCommandChange()
		{
			AppVersion	= "";
			OldName		= "";
			NewName		= "";
			Password	= "";
			
			Color		= new Color(0, 0, 0);
			Status		= "";
			Info		= "";
			Link		= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "change";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Eight fields are required; the color sits at index 4.
			if (commands.Count() < 8) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			AppVersion	= commands[0];
			// Unlike join, the names here are taken as they are, with no tab replacement.
			OldName		= commands[1];
			NewName		= commands[2];
			Password	= commands[3];
			
			Color 		= new Color(commands[4]);
			Status		= commands[5];
			Info		= commands[6];
			Link		= commands[7];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The field order must match the indexes in FromCommands.
			return new List<string>() { AppVersion, OldName, NewName, Password, Color.ToString(), Status, Info, Link };
		}	
	}
}
