using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ゲーム開始コマンドファクトリ
	/// </summary>
	public class LobbyCommandGameStartFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ゲーム開始コマンド生成
		/// </summary>
		/// <returns>ゲーム開始コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandGameStart();
		}
	}

	/// <summary>
	/// ゲーム開始コマンド
	/// </summary>
	public class LobbyCommandGameStart : LobbyCommand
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
		/// コンストラクタ
		/// </summary>
		public LobbyCommandGameStart()
		{
			Room		= "";
			MemberName	= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "gamestart";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Two fields are required: room, then member name.
			if (commands.Count() < 2) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Room		= commands[0];
			MemberName	= commands[1];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The order Room, MemberName must match FromCommands.
			return new List<string>() { Room, MemberName };
		}	
	}
}
