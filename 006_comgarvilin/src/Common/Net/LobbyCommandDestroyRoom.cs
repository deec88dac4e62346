using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ルーム削除コマンドファクトリ
	/// </summary>
	public class LobbyCommandDestroyRoomFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ルーム削除コマンド生成
		/// </summary>
		/// <returns>ルーム削除コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandDestroyRoom();
		}
	}

	/// <summary>
	/// ルーム削除コマンド
	/// </summary>
	public class LobbyCommandDestroyRoom : LobbyCommand
	{
		/// <summary>
		/// ルーム名
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandDestroyRoom()
		{
			Room = "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "destroyroom";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// At least one field is required; only the room name is used.
			if (commands.Count() < 1) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Room = commands[0];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The message carries only the room name.
			return new List<string>() { Room };
		}	
	}
}
