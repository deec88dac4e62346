using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ルーム作成コマンドファクトリ
	/// </summary>
	public class LobbyCommandCreateRoomFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ルーム作成コマンド生成
		/// </summary>
		/// <returns>ルーム作成コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandCreateRoom();
		}
	}

	/// <summary>
	/// ルーム作成コマンド
	/// </summary>
	public class LobbyCommandCreateRoom : LobbyCommand
	{
		/// <summary>
		/// ルーム名
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// メッセージ
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandCreateRoom()
		{
			Room		= "";
			Password	= "";
			Message		= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "createroom";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Three fields are required: room, password and message.
			if (commands.Count() < 3) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Room		= commands[0];
			Password	= commands[1];
			Message		= commands[2];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order Room, Password, Message must match FromCommands.
			return new List<string>() { Room, Password, Message };
		}	
	}
}
