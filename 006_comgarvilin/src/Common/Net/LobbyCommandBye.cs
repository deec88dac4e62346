using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// 切断コマンドファクトリ
	/// </summary>
	public class LobbyCommandByeFactory : LobbyCommandFactory
	{
		/// <summary>
		/// 切断コマンド生成
		/// </summary>
		/// <returns>切断コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandBye();
		}
	}

	/// <summary>
	/// 切断コマンド
	/// </summary>
	public class LobbyCommandBye : LobbyCommand
	{
		/// <summary>
		/// メンバー名
		/// </summary>
		public string MemberName { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandBye()
		{
			MemberName	= "";
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "bye";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// At least one field is required; only the first is used.
			if (commands.Count() < 1) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			MemberName	= commands[0];
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The message carries only the member name.
			return new List<string>() { MemberName };
		}	
	}
}
