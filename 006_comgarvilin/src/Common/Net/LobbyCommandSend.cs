using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// メッセージ送信コマンドファクトリ
	/// </summary>
	public class LobbyCommandSendFactory : LobbyCommandFactory
	{
		/// <summary>
		/// メッセージ送信コマンド生成
		/// </summary>
		/// <returns>メッセージ送信コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandSend();
		}
	}

	/// <summary>
	/// メッセージ送信コマンド
	/// </summary>
	public class LobbyCommandSend : LobbyCommand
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
		/// メッセージ
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandSend()
		{
			Room		= "";
			MemberName	= "";
			Message		= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "send";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Three fields are required: room, member name and message.
			if (commands.Count() < 3) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Room		= commands[0];
			MemberName	= commands[1];
			// The message text is stored as received, with no tab replacement.
			Message		= commands[2];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order Room, MemberName, Message must match FromCommands.
			return new List<string>() { Room, MemberName, Message };
		}	
	}
}
