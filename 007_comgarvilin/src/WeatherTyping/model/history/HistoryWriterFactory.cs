namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryWriterFactory
	{
		/// <summary>
		/// History is always written in the newest format, the one HistoryReaderV2 reads.
		/// </summary>
		public IHistoryWriter CreateHistoryWriter(com.garvilin.Common.IO.File file)
		{
			return new HistoryWriterV3();
		}
	}
}
