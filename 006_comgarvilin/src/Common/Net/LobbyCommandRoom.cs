/*
 * Converts room summaries to and from a flat string list: a room count, then for each room an item
 * count followed by that many items. Only the name and a password flag are used. The item count
 * lets FromCommands skip extra items in a room.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// ルームコマンドファクトリ
	/// </summary>
	public class LobbyCommandRoomFactory : LobbyCommandFactory
	{
		/// <summary>
		/// ルームコマンド生成
		/// </summary>
		/// <returns>ルームコマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandRoom();
		}
	}

	/// <summary>
	/// ルームコマンド
	/// </summary>
	public class LobbyCommandRoom : LobbyCommand
	{
		/// <summary>
		/// ルーム
		/// </summary>
		public List<LobbyRoom> Rooms { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandRoom()
		{
			Rooms = new List<LobbyRoom>();
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "room";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			int count = int.Parse(commands[0]);

			var index = 1;
			for( int i = 0 ; i < count ; i ++ ) {
				var room = new LobbyRoom();

				// nextindex points just past this room's block, so items beyond the name and flag
				// are skipped. For ["1","2","lobby","ON"], the item count 2 is at index 1 and
				// nextindex is 4; the name is lobby and IsPassword is true.
				int itemcount = int.Parse(commands[index]);
				index ++;

				int nextindex = (index + itemcount);

				room.Name = commands[index];
				index ++;
				// Only the exact token ON marks a room as password-protected; any other text reads
				// as no password.
				room.IsPassword = (commands[index] == "ON");
				index ++;

				index = nextindex;
				Rooms.Add(room);
			}
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			var r = new List<string>();

			r.Add(Rooms.Count().ToString());

			foreach (var room in Rooms) {
				// Each block holds two items, the name and the flag.
				r.Add(2.ToString());

				r.Add(room.Name);
				// Only whether a password is set is sent, never the password itself; an empty
				// password becomes OFF.
				r.Add(room.Password.Equals("") ? "OFF" : "ON");
			}
			
			return r;
		}	
	}
}
