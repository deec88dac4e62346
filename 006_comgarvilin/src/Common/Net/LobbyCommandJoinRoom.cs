using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ルーム参加コマンドファクトリ
	/// </summary>
	public class LobbyCommandJoinRoomFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ルーム参加コマンド生成
		/// </summary>
		/// <returns>ルーム参加コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandJoinRoom();
		}
	}

	/// <summary>
	/// ルーム参加コマンド
	/// </summary>
	public class LobbyCommandJoinRoom : LobbyCommand
	{
		/// <summary>
		/// ルーム名
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// メンバー名
		/// </summary>
		public string MemberName { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandJoinRoom()
		{
			Room		= "";
			MemberName	= "";
			Password	= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "joinroom";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Three fields are required: room, member name and password.
			if (commands.Count() < 3) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Room		= commands[0];
			MemberName	= commands[1];
			Password	= commands[2];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order Room, MemberName, Password must match FromCommands.
			return new List<string>() { Room, MemberName, Password };
		}	
	}
}
