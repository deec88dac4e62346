using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ユーザ作成コマンド
	/// </summary>
	public class LobbyCommandCreateUser : LobbyCommand
	{
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string App { get; set; }

		/// <summary>
		/// ユーザ名
		/// </summary>
		public string Name { get; set; }
		
		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }
		
		/// <summary>
		/// リンク
		/// </summary>
		public string Link { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandCreateUser()
		{
			App = "";
			Name = "";
			Password = "";
			Link = "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "createuser";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// A list shorter than four fields is rejected before any property is changed, so a
			// failed parse leaves the defaults or earlier values in place.
			if (commands.Count() < 4) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
				
			App			= commands[0];
			// Tabs in the name become four spaces, so a name read from a message never contains a
			// tab.
			Name		= commands[1].Replace("\t", "    ");
			Password 	= commands[2];
			Link 		= commands[3];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The field order here must match the indexes read in FromCommands, or the two sides
			// will swap values.
			return new List<string>() { App, Name, Password, Link };
		}	
	}

	/// <summary>
	/// ユーザ削除コマンドファクトリ
	/// </summary>
	public class LobbyCommandDeleteUserFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ユーザ削除コマンド生成
		/// </summary>
		/// <returns>ユーザ削除コマンド</returns>
		public LobbyCommand Create()
		{
			// Each factory returns a fresh instance, so values parsed into one command never leak
			// into another.
			return new LobbyCommandDeleteUser();
		}
	}

	/// <summary>
	/// ユーザ削除コマンド
	/// </summary>
	public class LobbyCommandDeleteUser : LobbyCommand
	{
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string App { get; set; }

		/// <summary>
		/// ユーザ名
		/// </summary>
		public string Name { get; set; }
		
		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandDeleteUser()
		{
			App = "";
			Name = "";
			Password = "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "deleteuser";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Three fields are required; extra trailing fields are ignored.
			if (commands.Count() < 3) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
				
			App			= commands[0];
			// Tabs in the name are replaced with four spaces, as in the create-user command.
			Name		= commands[1].Replace("\t", "    ");
			Password 	= commands[2];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order App, Name, Password must stay in step with FromCommands.
			return new List<string>() { App, Name, Password };
		}	
	}
}
