/*
 * Serializes every history result and its player scores into one XML tree, gzip-compresses it in
 * memory, passes the bytes through the native Filter in two calls, and writes the filtered bytes
 * to the file. A failing Filter call is logged with its hex code and raised as an IOException, so
 * the file is never opened.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.model.history
{
	/// <summary>
	/// Writes history as HistoryReaderV2 reads it: XML of version 3, gzip-compressed, then
	/// encrypted by the native Filter.
	/// </summary>
	public class HistoryWriterV3 : IHistoryWriter
	{
		static readonly int xml_version = 3;

		public async Task Write(History history, com.garvilin.Common.IO.File file)
		{
			// Null strings become empty elements and a null color becomes "000000", but
			// InputMethod and InputMethodWeight are left out entirely when null, since XElement
			// skips null content. Each weight is written with one decimal in the invariant
			// culture, e.g. 2 as "2.0", and a missing value as an empty element.
			XElement root = new XElement("History", new XAttribute("Version", xml_version),
				from item in history.Results
				select new XElement("Result", new XAttribute("Version", item.Version),
					new XElement("Date", item.Date),
					new XElement("Platform", item.Platform ?? ""),
					new XElement("Words", item.Words),
					new XElement("WordAuthor", item.WordAuthor ?? ""),
					new XElement("WordLanguage", item.WordLanguage ?? ""),
					new XElement("WordName", item.WordName ?? ""),
					new XElement("Replay", item.Replay ?? ""),
					new XElement("Check", item.Check ?? ""),
					new XElement("Comment", item.Comment ?? ""),
					new XElement("PlayerScores",
						from HistoryItem.PlayerScore score in item.PlayerScores
						select new XElement("PlayerScore",
							new XElement("PlayerType", score.PlayerType ?? ""),
							new XElement("Name", score.Name ?? ""),
							new XElement("Color", score.Color?.ToString() ?? "000000"),
							new XElement("Speed", score.Speed),
							new XElement("SpeedHistory", Encode(score.SpeedHistory)),
							new XElement("Accuracy", score.Accuracy),
							new XElement("AccuracyHistory", Encode(score.AccuracyHistory)),
							new XElement("Complete", score.Complete),
							new XElement("CompleteHistory", string.Join(",", score.CompleteHistory ?? new System.Collections.Generic.List<int>())),
							score.InputMethod != null ? new XElement("InputMethod", score.InputMethod) : null,
							new XElement("InputMethodAuthor", score.InputMethodAuthor ?? ""),
							new XElement("InputMethodName", score.InputMethodName ?? ""),
							new XElement("InputMethodVersion", score.InputMethodVersion),
							score.InputMethodWeight != null ? new XElement("InputMethodWeight",
								from x in score.InputMethodWeight
								select new XElement("Weight", new XAttribute("Language", x.Key), x.Value.HasValue ? x.Value.Value.ToString("0.0", CultureInfo.InvariantCulture) : "")) : null,
							new XElement("Languages", string.Join(",", score.Languages ?? new System.Collections.Generic.List<string>())),
							new XElement("TotalPoint", score.TotalPoint)))));

			byte[] data;
			using (var ms = new MemoryStream())
			{
				// The gzip stream must be disposed before ToArray so its buffered data and trailer
				// reach the memory stream; ToArray still works after the memory stream is closed
				// with it.
				using (var gzs = new GZipStream(ms, CompressionMode.Compress))
				{
					root.Save(gzs);
				}
				data = ms.ToArray();
			}
			long l = 0;
			// The first call, with a null buffer, only reports the output size in l.
			var error = CommonNative.Instance.Functions.Filter(2, data, data.Length, null, ref l, true);
			byte[] buf = new byte[l];
			// The second call runs only if sizing succeeded; an error from either call ends in the
			// log and exception below.
			if (error == 0)
			{
				error = CommonNative.Instance.Functions.Filter(2, data, data.Length, buf, ref l, true);
			}
			if (error != 0)
			{
				LogWriter.Instance.Out("HistoryWriterV3:Write:" + error.ToString("x"), LogWriter.LogLevel.Warning);
				throw new IOException(ResourceManager.Instance.GetString("ErrorScoreSave"));
			}
			using (var fileStream = await file.GetOutputStream(false))
			{
				// Writes l as the second call left it, which may be fewer bytes than the buffer
				// holds.
				await fileStream.WriteAsync(buf, 0, (int)l);
			}
		}

		/// <summary>
		/// Joins with commas, a null entry as "-", which HistoryReaderV2 decodes as null (a lone
		/// empty entry would read back as no entry at all).
		/// </summary>
		private string Encode(System.Collections.Generic.List<int?> list)
		{
			// For example [3, null, 5] becomes "3,-,5", and a null list becomes an empty string.
			return string.Join(",", (list ?? new System.Collections.Generic.List<int?>()).Select(x => x.HasValue ? x.Value.ToString(CultureInfo.InvariantCulture) : "-"));
		}
	}
}
