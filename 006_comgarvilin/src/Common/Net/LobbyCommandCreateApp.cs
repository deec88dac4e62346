using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// アプリ作成コマンドファクトリ
	/// </summary>
	public class LobbyCommandCreateAppFactory : LobbyCommandFactory
	{
		/// <summary>
		/// アプリ作成コマンド生成
		/// </summary>
		/// <returns>アプリ作成コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandCreateApp();
		}
	}

	/// <summary>
	/// アプリ作成コマンド
	/// </summary>
	public class LobbyCommandCreateApp : LobbyCommand
	{
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string App { get; set; }
		
		/// <summary>
		/// ルーム名
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandCreateApp()
		{
			App		= "";
			Room	= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "createapp";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Two fields are required: application name, then room.
			if (commands.Count() < 2) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			App		= commands[0];
			Room	= commands[1];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order App, Room must match FromCommands.
			return new List<string>() { App, Room };
		}	
	}
}
