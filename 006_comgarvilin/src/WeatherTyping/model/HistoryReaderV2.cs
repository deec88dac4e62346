/*
 * Reads the current history format: the file is decoded by the native Filter in mode 2, gunzipped
 * and loaded as XML. Each Result element becomes a HistoryItem, with defaults for missing
 * elements. Items whose recomputed check differs from the stored Check are skipped. Items of
 * versions 300 to 402 are moved to version 403 and given a fresh check before insertion.
 * GetInputMethodAuthor and GetInputMethodName take the input-method identity from an ID for format
 * 2 files and from named elements otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.IO;
using com.garvilin.Common;
using com.garvilin.Common.Security;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using System.IO.Compression;
using com.garvilin.Common.IO;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryReaderV2 : IHistoryReader
	{
		/// <summary>
		/// A file whose root Version is above this is refused with an IOException before any result
		/// is read.
		/// </summary>
		static readonly int xml_version = 3;// Latest Version

		public async Task Read(History history, com.garvilin.Common.IO.File file)
		{
			using (var fileStream = await file.GetInputStream())
			{
				var length = fileStream.Length;

				var cryptbuf = new byte[length];
				await fileStream.ReadAsync(cryptbuf, 0, (int) length);
				long l = 0;
				// The first call passes no output buffer and receives the decoded size in l; the
				// second call fills a buffer of that size.
				var error = CommonNative.Instance.Functions.Filter(2, cryptbuf, length, null, ref l, false);
				if (error != 0)
				{
					LogWriter.Instance.Out("HistoryReaderV2:Read:" + error.ToString("x"), LogWriter.LogLevel.Warning);
					throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
				}
				var buf = new byte[l];
				error = CommonNative.Instance.Functions.Filter(2, cryptbuf, length, buf, ref l, false);
				if (error != 0)
				{
					LogWriter.Instance.Out("HistoryReaderV2:Read:" + error.ToString("x"), LogWriter.LogLevel.Warning);
					throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
				}
				// Only the first l bytes are decompressed.
				using (var ms = new MemoryStream(buf, 0, (int) l))
				{
					using (var gzs = new GZipStream(ms, CompressionMode.Decompress))
					{
						var root = XElement.Load(gzs);
						int version = (int)root.Attribute("Version");
						if (version > HistoryReaderV2.xml_version)// 未知のフォーマットなら明示的に切る
						{
							throw new IOException(ResourceManager.Instance.GetString(null, "ErrorScoreNew", null));
						}
						foreach (var item in root.Elements("Result").Select(result =>
						{
							var tmpItem = new HistoryItem();
							tmpItem.Version = (int?)result.Attribute("Version") ?? 0;
							// A missing Date falls back to the time of loading.
							tmpItem.Date = result.Element("Date") != null ? (DateTime)result.Element("Date") : DateTime.Now;
							tmpItem.DateLocal = tmpItem.Date.ToLocalTime();
							tmpItem.Platform = (string)result.Element("Platform") ?? "";
							tmpItem.Words = (int?)result.Element("Words") ?? 0;
							tmpItem.WordAuthor = (string)result.Element("WordAuthor") ?? "";
							tmpItem.WordLanguage = (string)result.Element("WordLanguage") ?? "";
							tmpItem.WordName = (string)result.Element("WordName") ?? "";
							tmpItem.Replay = (string)result.Element("Replay") ?? "";
							tmpItem.Check = (string)result.Element("Check") ?? "";
							tmpItem.Comment = (string)result.Element("Comment") ?? "";
							// A missing PlayerScores element is replaced by an empty element,
							// which gives an empty score list.
							tmpItem.PlayerScores = new System.Collections.ObjectModel.ObservableCollection<ISmartListItem>(
								(result.Element("PlayerScores") ?? new XElement("PlayerScore")).Elements("PlayerScore").Select(score =>
							{
								// CompleteHistory drops the null entries from Decode. Empty weight
								// text becomes null, and numbers are parsed with the invariant
								// culture. A repeated Language attribute makes ToDictionary throw.
								var tmpScore = new HistoryItem.PlayerScore
								{
									PlayerType = (string)score.Element("PlayerType") ?? "",
									Name = (string)score.Element("Name") ?? "",
									Color = new Color((string)score.Element("Color") ?? "000000"),
									Speed = (int?)score.Element("Speed") ?? 0,
									SpeedHistory = Decode(score.Element("SpeedHistory")),
									Accuracy = (int?)score.Element("Accuracy") ?? 0,
									AccuracyHistory = Decode(score.Element("AccuracyHistory")),
									Complete = (int?)score.Element("Complete") ?? 0,
									CompleteHistory = Decode(score.Element("CompleteHistory")).Where(x => x.HasValue).Select(x => x.Value).ToList(),
									InputMethod = (string)score.Element("InputMethod") ?? "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}",
									InputMethodAuthor = GetInputMethodAuthor(version, score),
									InputMethodName = GetInputMethodName(version, score),
									InputMethodVersion = (int?)score.Element("InputMethodVersion") ?? 1,
									InputMethodWeight = score.Element("InputMethodWeight")?.Elements("Weight").ToDictionary(x => (string)x.Attribute("Language"), x => x.Value == "" ? (double?)null : double.Parse(x.Value, System.Globalization.CultureInfo.InvariantCulture)),
									Languages = ((string)score.Element("Languages") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
									TotalPoint = (int?)score.Element("TotalPoint") ?? 0,
								};
								return tmpScore;
							}));
							return tmpItem;
						}))
						{
							// Results that fail the check are dropped without an error. The check
							// uses the item's stored Version, before any migration.
							if (item.getCheckAll() == item.Check)
							{
								if (item.Version >= 300 && item.Version <= 402) // ver.4.03
								{
									// Results with more than one player lose their word author and
									// name. The version is then raised to 403 and the check
									// recomputed, because 403 hashes the input-method author and
									// name instead of the InputMethod string.
									if (item.PlayerScores.Count() > 1)
									{
										item.WordAuthor = "";
										item.WordName = "";
									}
									item.Version = 403;
									item.Check = item.getCheckAll();
								}
								history.Insert(item, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the file's root version, not the result's. Format 2 derives the author from the
		/// InputMethod ID, and an empty ID gives an empty author.
		/// </summary>
		string GetInputMethodAuthor(int version, XElement score)
		{
			var author = "";
			if (version == 2)// 2 : ID
			{
				var mode = (string)score.Element("InputMethod") ?? "";// 新方式:IME-ID
				if (!string.IsNullOrEmpty(mode))
				{
					author = VersionWeatherTyping.InputMethodAuthorFromID(mode);
				}
			}
			else
			{
				author = (string)score.Element("InputMethodAuthor") ?? "";
			}
			return author;
		}

		/// <summary>
		/// Follows the same rule as GetInputMethodAuthor, returning the name instead of the author.
		/// </summary>
		string GetInputMethodName(int version, XElement score)
		{
			var name = "";
			if (version == 2)// 2 : ID
			{
				var mode = (string)score.Element("InputMethod") ?? "";// 新方式:IME-ID
				if (!string.IsNullOrEmpty(mode))
				{
					name = VersionWeatherTyping.InputMethodNameFromID(mode);
				}
			}
			else
			{
				name = (string)score.Element("InputMethodName") ?? "";
			}
			return name;
		}

		/// <summary>
		/// Splits a comma list into nullable ints and keeps each position: "1,,x,3" gives 1, null,
		/// null, 3. A missing element or empty text gives an empty list.
		/// </summary>
		private List<int?> Decode(XElement element)
		{
			var list = new List<int?>();
			var str = (string)element;
			if (!string.IsNullOrEmpty(str))
			{
				foreach (var s in str.Split(','))
				{
					if (s == "")
					{
						list.Add(null);
					}
					else
					{
						int tmp = 0;
						if (int.TryParse(s, out tmp))
						{
							list.Add(tmp);
						}
						else
						{
							list.Add(null);
						}
					}
				}
			}
			return list;
		}
	}
}
