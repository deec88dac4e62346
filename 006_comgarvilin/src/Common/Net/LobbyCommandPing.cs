using System.Collections.Generic;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// 生存確認コマンドファクトリ
	/// </summary>
	public class LobbyCommandPingFactory : LobbyCommandFactory
	{
		/// <summary>
		/// 生存確認コマンド生成
		/// </summary>
		/// <returns>生存確認コマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandPing();
		}
	}

	/// <summary>
	/// 生存確認コマンド
	/// </summary>
	public class LobbyCommandPing : LobbyCommand
	{
		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			// A one-letter type keeps the keep-alive message short.
			return "p";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// The keep-alive carries no fields, so FromCommands has nothing to read.
			return new List<string>() { };
		}	
	}
}
