using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ホストコマンドファクトリ
	/// </summary>
	public class LobbyCommandHostFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ホストコマンド生成
		/// </summary>
		/// <returns>ホストコマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandHost();
		}
	}

	/// <summary>
	/// ホストコマンド
	/// </summary>
	public class LobbyCommandHost : LobbyCommand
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
		public LobbyCommandHost()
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
			return "host";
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
			// Room comes first and member name second, matching FromCommands.
			return new List<string>() { Room, MemberName };
		}	
	}

	/// <summary>
	/// コネクトコマンドファクトリ
	/// </summary>
	public class LobbyCommandConnectFactory : LobbyCommandFactory
	{
		/// <summary>
		/// コネクトコマンド生成
		/// </summary>
		/// <returns>コネクトコマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandConnect();
		}
	}

	/// <summary>
	/// コネクトコマンド
	/// </summary>
	public class LobbyCommandConnect : LobbyCommand
	{
		/// <summary>
		/// ホスト
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// ルーム名
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// 接続元メンバー名
		/// </summary>
		public string MemberFrom { get; set; }

		/// <summary>
		/// 接続先メンバー名
		/// </summary>
		public string MemberTo { get; set; }

		/// <summary>
		/// 接続先アドレス
		/// </summary>
		public string AddressTo { get; set; }

		/// <summary>
		/// 接続順
		/// </summary>
		public int Order { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandConnect()
		{
			Host		= "";
			Room		= "";
			MemberFrom	= "";
			MemberTo	= "";
			AddressTo	= "";
			Order		= 0;
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "connect";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// Six fields are required; the last is the connect order as an integer.
			if (commands.Count() < 6) {
				throw new Exception(Resource.ResourceManager.Instance.GetString(null, "Lobby_ProtocolError", null));
			}
			
			Host		= commands[0];
			Room		= commands[1];
			MemberFrom	= commands[2];
			MemberTo	= commands[3];
			AddressTo	= commands[4];
			// int.Parse throws on non-numeric or out-of-range text, so a bad order fails the whole
			// command after the earlier fields have already been assigned.
			Order		= int.Parse(commands[5]);
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			// Order is written with ToString so that int.Parse can read it back.
			return new List<string>() { Host, Room, MemberFrom, MemberTo, AddressTo, Order.ToString() };
		}	
	}
}
