/*
 * Converts a list of lobby members to and from a flat string list: a field count per member, then
 * the member count, then that many fields for each member in a fixed order. ToCommands writes 14
 * fields per member. FromCommands reads the first 14 fields of each block at the announced stride.
 * It links ConnectTo by name to members that were decoded earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// メンバーコマンドファクトリ
	/// </summary>
	public class LobbyCommandMemberFactory : LobbyCommandFactory
	{
		/// <summary>
		/// メンバーコマンド生成
		/// </summary>
		/// <returns>メンバーコマンド</returns>
		public LobbyCommand Create()
		{
			return new LobbyCommandMember();
		}
	}

	/// <summary>
	/// メンバーコマンド
	/// </summary>
	public class LobbyCommandMember : LobbyCommand
	{
		/// <summary>
		/// メンバー
		/// </summary>
		public List<LobbyMember> Members { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LobbyCommandMember()
		{
			Members = new List<LobbyMember>();
		}

		/// <summary>
		/// メッセージ種別取得
		/// </summary>
		/// <returns>メッセージ種別</returns>
		public override string GetMessageType()
		{
			return "member";
		}

		/// <summary>
		/// メッセージから値取得
		/// </summary>
		/// <param name="commands">メッセージ</param>
		public override void FromCommands(List<string> commands)
		{
			// The first item is the number of fields per member and sets the stride between
			// blocks, so fields past the 14th in a block are skipped. Nothing checks the list's
			// length, so a short list fails in the indexer or in int.Parse.
			int hallocommand 	= int.Parse(commands[0]);

			int count 			= int.Parse(commands[1]);
			// Member block i starts at i * stride + 2; with stride 14, member 1 starts at 16 and
			// its order field is at 16 + 13 = 29.
			for ( int index = 0 ; index < count ; index ++ ) {
				string strappversion	= commands[index * hallocommand + 2];
				string strapp			= commands[(index * hallocommand + 1) + 2];
				string strname			= commands[(index * hallocommand + 2) + 2];
				string strroom			= commands[(index * hallocommand + 3) + 2];
				string strhost			= commands[(index * hallocommand + 4) + 2];
				string strconnect		= commands[(index * hallocommand + 5) + 2];
				string strstart			= commands[(index * hallocommand + 6) + 2];
				string strcolor			= commands[(index * hallocommand + 7) + 2];
				string strstatus		= commands[(index * hallocommand + 8) + 2];
				string strToConnectName	= commands[(index * hallocommand + 9) + 2];
				string strinfo			= commands[(index * hallocommand + 10) + 2];
				string straddress		= commands[(index * hallocommand + 11) + 2];
				string strcanhost		= commands[(index * hallocommand + 12) + 2];
				int intorder			= int.Parse(commands[(index * hallocommand + 13) + 2]);

				LobbyMember toConnectMember = null;
				// The name is matched without regard to case, and only against members already in
				// the list. A target that comes later, is absent, or matches more than one member
				// leaves ConnectTo null.
				var toConnectEnum = Members.Where(x => x.Name.Equals(strToConnectName, StringComparison.OrdinalIgnoreCase));
				if (toConnectEnum.Count() == 1) {
					toConnectMember = toConnectEnum.First();
				}

				// Each flag is true only for its exact token (host, connect, start or true); any
				// other text reads as false.
				LobbyMember member = new LobbyMember() { AppVersion = strappversion, App = strapp, Name = strname, Room = strroom, Host = (strhost == "host"), Connect = (strconnect == "connect"), Start = (strstart == "start"), Color = new Color(strcolor), Status = strstatus, Info = strinfo, Address = straddress, CanHost = (strcanhost == "true"), ConnectTo = toConnectMember, Order = intorder };
				// Members are appended without clearing the list, so a second FromCommands call on
				// the same object adds to the earlier members.
				Members.Add(member);
			}
		}

		/// <summary>
		/// 値からメッセージ作成
		/// </summary>
		/// <returns>メッセージ</returns>
		public override List<string> ToCommands()
		{
			var r = new List<string>();
			// The stride written here must equal the number of fields added per member below, or
			// readers misalign every block after the first.
			r.Add("14");
			r.Add(Members.Count().ToString());

			foreach (var member in Members) {
				r.Add(member.AppVersion);
				r.Add(member.App);
				r.Add(member.Name);
				r.Add(member.Room);
				r.Add(member.Host ? "host" : "nothost");
				r.Add(member.Connect ? "connect" : "notconnect");
				r.Add(member.Start ? "start" : "notstart");
				r.Add(member.Color.ToString());
				r.Add(member.Status);
				// A missing link is sent as an empty name, which reads back as null unless exactly
				// one earlier member has an empty name.
				r.Add(member.ConnectTo != null ? member.ConnectTo.Name : "");
				r.Add(member.Info);
				r.Add(member.Address);
				r.Add(member.CanHost ? "true" : "false");
				r.Add(member.Order.ToString());
			}
			
			return r;
		}	
	}
}
