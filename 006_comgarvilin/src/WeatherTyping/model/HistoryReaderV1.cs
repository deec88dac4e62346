/*
 * Reads the older history format. The whole file passes through the native Filter in mode 1, the
 * output is parsed as Shift_JIS CSV, and each data row becomes a ResultV1. Convert verifies each
 * ResultV1 against its stored integer check with getCheck, maps the word-list CRC and the numeric
 * input-method code to names, and builds a one-player HistoryItem whose Check is recomputed in the
 * newer format. Rows are inserted into History one at a time, so a failing row stops the read
 * after the earlier rows were already added.
 */
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.game;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryReaderV1 : IHistoryReader
	{
		/// <summary>
		/// Checked against the CSV's column count before each row is read.
		/// </summary>
		static readonly int COLUMNS = 9;
		public static readonly int RANK_DISPLAY = 50;

		public class ResultV1
		{
			public int Version { get; set; }
			public int WordCRC { get; set; }
			public string Name { get; set; }
			public DateTime Date { get; set; }
			public int Speed { get; set; }
			public int Accuracy { get; set; }
			public int Complete { get; set; }
			public int InputMethod { get; set; }
			public int Check { get; set; }
			public int TotalPoint { get; set; }
			public int Words { get; set; }

			/// <summary>
			/// Lays out twelve integers big-endian in 48 bytes: word CRC, speed, accuracy,
			/// complete, year, month, day, hour, minute, second, total point and version. The
			/// Shift_JIS bytes of Name follow, and native check mode 1 runs over the whole buffer.
			/// </summary>
			public int getCheck()
			{
				var name = System.Text.Encoding.GetEncoding("Shift_JIS").GetBytes(this.Name);
				var buf = new byte[12 * 4 + name.Length];
				buf[0] = (byte)(this.WordCRC >> 24);
				buf[1] = (byte)((this.WordCRC & 0xFFFFFF) >> 16);
				buf[2] = (byte)((this.WordCRC & 0xFFFF) >> 8);
				buf[3] = (byte)(this.WordCRC & 0xFF);
				buf[4] = (byte)(this.Speed >> 24);
				buf[5] = (byte)((this.Speed & 0xFFFFFF) >> 16);
				buf[6] = (byte)((this.Speed & 0xFFFF) >> 8);
				buf[7] = (byte)(this.Speed & 0xFF);
				buf[8] = (byte)(this.Accuracy >> 24);
				buf[9] = (byte)((this.Accuracy & 0xFFFFFF) >> 16);
				buf[10] = (byte)((this.Accuracy & 0xFFFF) >> 8);
				buf[11] = (byte)(this.Accuracy & 0xFF);
				buf[12] = (byte)(this.Complete >> 24);
				buf[13] = (byte)((this.Complete & 0xFFFFFF) >> 16);
				buf[14] = (byte)((this.Complete & 0xFFFF) >> 8);
				buf[15] = (byte)(this.Complete & 0xFF);
				buf[16] = (byte)(this.Date.Year >> 24);
				buf[17] = (byte)((this.Date.Year & 0xFFFFFF) >> 16);
				buf[18] = (byte)((this.Date.Year & 0xFFFF) >> 8);
				buf[19] = (byte)(this.Date.Year & 0xFF);
				buf[20] = (byte)(this.Date.Month >> 24);
				buf[21] = (byte)((this.Date.Month & 0xFFFFFF) >> 16);
				buf[22] = (byte)((this.Date.Month & 0xFFFF) >> 8);
				buf[23] = (byte)(this.Date.Month & 0xFF);
				buf[24] = (byte)(this.Date.Day >> 24);
				buf[25] = (byte)((this.Date.Day & 0xFFFFFF) >> 16);
				buf[26] = (byte)((this.Date.Day & 0xFFFF) >> 8);
				buf[27] = (byte)(this.Date.Day & 0xFF);
				buf[28] = (byte)(this.Date.Hour >> 24);
				buf[29] = (byte)((this.Date.Hour & 0xFFFFFF) >> 16);
				buf[30] = (byte)((this.Date.Hour & 0xFFFF) >> 8);
				buf[31] = (byte)(this.Date.Hour & 0xFF);
				buf[32] = (byte)(this.Date.Minute >> 24);
				buf[33] = (byte)((this.Date.Minute & 0xFFFFFF) >> 16);
				buf[34] = (byte)((this.Date.Minute & 0xFFFF) >> 8);
				buf[35] = (byte)(this.Date.Minute & 0xFF);
				buf[36] = (byte)(this.Date.Second >> 24);
				buf[37] = (byte)((this.Date.Second & 0xFFFFFF) >> 16);
				buf[38] = (byte)((this.Date.Second & 0xFFFF) >> 8);
				buf[39] = (byte)(this.Date.Second & 0xFF);
				buf[40] = (byte)(this.TotalPoint >> 24);
				buf[41] = (byte)((this.TotalPoint & 0xFFFFFF) >> 16);
				buf[42] = (byte)((this.TotalPoint & 0xFFFF) >> 8);
				buf[43] = (byte)(this.TotalPoint & 0xFF);
				buf[44] = (byte)(this.Version >> 24);
				buf[45] = (byte)((this.Version & 0xFFFFFF) >> 16);
				buf[46] = (byte)((this.Version & 0xFFFF) >> 8);
				buf[47] = (byte)(this.Version & 0xFF);
				for (var ix = 0; ix < name.Length; ix++)
				{
					buf[48 + ix] = name[ix];
				}
				var output = new byte[4];
				var rtn = CommonNative.Instance.Functions.getCheck(1, buf, buf.Length, output, 4);
				if (rtn != 0)
				{
					LogWriter.Instance.Out("HistoryReaderV1:getCheck:" + rtn.ToString("x"), LogWriter.LogLevel.Warning);
					throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
				}
				// Rebuilds the four output bytes big-endian into an int; for example 00 00 01 02
				// gives 258.
				var ret = 0;
				for (var ix = 0; ix < 4; ix++)
				{
					ret <<= 8;
					ret += output[ix];
				}
				return ret;
			}
		}

		public async Task Read(History history, com.garvilin.Common.IO.File file)
		{
			var csv = new CSVFile(10);
			using (var reader = await file.GetInputStream())
			{
				var length = reader.Length;

				var cryptbuf = new byte[length];
				reader.Read(cryptbuf, 0, (int) length);
				var buf = new byte[length];
				// Filter mode 1 decodes cryptbuf into buf, with length passed by reference. A
				// non-zero return aborts before any row is inserted.
				var rtn = CommonNative.Instance.Functions.Filter(1, cryptbuf, length, buf, ref length, false);
				if (rtn != 0)
				{
					LogWriter.Instance.Out("HistoryReaderV1:Read:" + rtn.ToString("x"), LogWriter.LogLevel.Warning);
					throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
				}
				using (var ms = new MemoryStream(buf))
				{
					using (var sr = new StreamReader(ms, Encoding.GetEncoding("Shift_JIS")))
					{
						await csv.Read(sr);
					}
				}
			}
			// An empty CSV adds nothing, and row 0 is never read as a result.
			if (csv.Rows() == 0) return;
			for (var ix = 1; ix < csv.Rows(); ix++)
			{
				// A short column count ends the whole read without an error, not just the current
				// row.
				if (csv.Columns() < COLUMNS) return;
				var result = new HistoryReaderV1.ResultV1();
				result.Version = int.Parse(csv.At(ix, 0));
				result.WordCRC = int.Parse(csv.At(ix, 1));
				result.Name = csv.At(ix, 2);
				result.Date = DateTime.Parse(csv.At(ix, 3));
				result.Speed = int.Parse(csv.At(ix, 4));
				result.Accuracy = int.Parse(csv.At(ix, 5));
				// Column 6 holds either "complete" or "complete/words".
				var tmp = csv.At(ix, 6).Split('/');
				result.Complete = int.Parse(tmp[0]);
				if (tmp.Length > 1)
				{
					result.Words = int.Parse(tmp[1]);
				}
				else
				{
					// Without a word count, the complete count is rounded up to a multiple of ten:
					// 23 gives (23 + 9) / 10 * 10 = 30, and 20 stays 20.
					result.Words = (result.Complete + 9) / 10 * 10;
				}
				result.TotalPoint = int.Parse(csv.At(ix, 7));
				result.Check = int.Parse(csv.At(ix, 8));
				result.InputMethod = int.Parse(csv.At(ix, 9));

				// The row index becomes the item's No, so numbering starts at 1.
				history.Insert(Convert(result, ix), false);
			}
		}

		HistoryItem Convert(HistoryReaderV1.ResultV1 v1, int no)
		{
			// A stored check that does not match throws, which ends the whole Read.
			if (v1.getCheck() != v1.Check)
			{
				throw new FormatException(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
			}
			var item = new HistoryItem();
			item.No = no;
			item.Version = v1.Version;
			// Writes WordCRC as eight hex digits, big-endian, so it can be compared
			// case-insensitively with the three known values below.
			var crc = BitConverter.ToString(new byte[]
			  {(byte)
				(v1.WordCRC >> 24), (byte)((v1.
				WordCRC & 0xFFFFFF) >> 16), (byte)((v1.WordCRC & 0xFFFF) >>
				8), (byte)
				(v1.WordCRC & 0xFF)}).Replace("-", "");
			if ("0000cbf2".Equals(crc, StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString(null, "OfficialWord", null) + "1";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = ResourceManager.Instance.GetString(null, "WordLanguageJapanese", null);
			}
			else
			if ("00004fb4".Equals(crc, StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString(null, "OfficialWord", null) + "2";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = ResourceManager.Instance.GetString(null, "WordLanguageJapanese", null);
			}
			else
			if ("00007ac4".Equals(crc, StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString(null, "OfficialWord", null) + "3";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = ResourceManager.Instance.GetString(null, "WordLanguageJapanese", null);
			}
			else
			{
				// Any other CRC leaves the word fields empty.
				item.WordName = "";
				item.WordAuthor = "";
				item.WordLanguage = "";
			}
			item.Date = v1.Date;
			item.Words = v1.Words;
			item.WordHistory = new List<string>();
			item.Comment = "";
			item.Replay = "";
			// Every V1 result gets exactly one score, with type "Local Player", a fixed color and
			// empty histories, so LocalScore and getCheckAll work on it.
			var playerscore = new HistoryItem.PlayerScore();
			item.PlayerScores.Add(playerscore);
			playerscore.PlayerType = "Local Player";
			playerscore.Name = v1.Name;
			playerscore.Color = new Color(245, 98, 5);
			playerscore.Speed = v1.Speed;
			playerscore.SpeedHistory = new List<int?>();
			playerscore.Accuracy = v1.Accuracy;
			playerscore.AccuracyHistory = new List<int?>();
			playerscore.Complete = v1.Complete;
			playerscore.CompleteHistory = new List<int>();
			var author = "";
			var name = "";
			// Codes 0 to 4 map to built-in input methods under the same author; any other code
			// throws.
			switch (v1.InputMethod)
			{
				case 0: 
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString(null, "InputMethodQwerty", null);
					break;
				case 1:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString(null, "InputMethodJISKana", null);
					break;
				case 2:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString(null, "InputMethodNICOLA", null);
					break;
				case 3:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString(null, "InputMethod50", null);
					break;
				case 4:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString(null, "InputMethodDvorak", null);
					break;
				default:
					throw new FormatException(ResourceManager.Instance.GetString(null, "ErrorScore", null));
			}
			playerscore.InputMethodAuthor = author;
			playerscore.InputMethodName = name;
			playerscore.TotalPoint = v1.TotalPoint;
			// The old integer check was verified above; the item now carries a new-format check
			// computed from the fields set here.
			item.Check = item.getCheckAll();
			return item;
		}
	}
}
