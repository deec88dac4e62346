using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// アプリ削除コマンドファクトリ
	/// </summary>
	public class LobbyCommandDestroyAppFactory : LobbyCommandFactory
	{
		/// <summary>
		/// アプリ削除コマンド生成
		/// </summary>
		/// <returns>アプリ削除コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandDestroyApp();
		}
	}

	/// <summary>
	/// アプリ削除コマンド
	/// </summary>
	public class LobbyCommandDestroyApp : LobbyCommand
	{
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string App { get; set; }
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandDestroyApp()
		{
			App		= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "destroyapp";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// At least one field is required; only the application name is used.
			if (commands.Count() < 1) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			App		= commands[0];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The message carries only the application name.
			return new List<string>() { App };
		}	
	}
}
