/*
 * Picks the reader for a history file by its first four bytes: a match with the fixed signature
 * gives HistoryReaderV1, and anything else gives HistoryReaderV2. The stream is closed before the
 * reader is returned, so the reader opens the file again.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryReaderFactory
	{
		public async Task<IHistoryReader> CreateHistoryReader(com.garvilin.Common.IO.File file)
		{
			using (var stream = await file.GetInputStream())
			{
				var b = new byte[4];
				// If fewer than four bytes are read, the rest of b stays zero and the file goes to
				// HistoryReaderV2.
				stream.Read(b, 0, 4);
				if (b.SequenceEqual(new byte[] {0xD5, 0xC2, 0x50, 0x28}))
				{
					return new HistoryReaderV1();
				}
				else
				{
					return new HistoryReaderV2();
				}
			}
		}
	}
}
