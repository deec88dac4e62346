using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Fixed sizes shared through one static instance. The Grid values are column widths, and the
	/// rest are font sizes and a label height.
	/// </summary>
	public class FontSize
	{
		public static FontSize Instance { get; private set; }
		static FontSize()
		{
			Instance = new FontSize();
		}
		public double MenuSize { get { return 20; } }
		public double ChoiceSize { get { return 16; } }
		public double HeaderSize { get { return 25; } }
		public double LabelGrid { get { return 160; } }
		public double LabelSize { get { return 14; } }
		public double LabelHeight { get { return 22; } }
		public double InputGrid { get { return 180; } }
		public double InputSize { get { return 12; } }
		public double ButtonSize { get { return 12; } }
		/// <summary>
		/// Zoom rate of the lobby chat log, kept here between visits; 1 is the base size.
		/// </summary>
		public double FontRate { get; set; } = 1.0;
	}
}
