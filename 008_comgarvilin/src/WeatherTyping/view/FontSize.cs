/*
 * Holds one shared scale factor and derives from it the typing view's font sizes, row heights and
 * column widths, each computed on read as a fixed base value times FontRate.
 */
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.view
{
	public class FontSize : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Single shared object created when the type is first used; the private setter keeps
		/// callers from replacing it.
		/// </summary>
		public static FontSize Instance { get; private set; } = new FontSize();

		/// <summary>
		/// Assigning the field directly changes the sizes without raising any notification, so
		/// changes go through FontRate.
		/// </summary>
		public double _fontRate = 1.0;
		public double FontRate
		{
			get { return _fontRate; }
			// Every set raises all 26 notifications, even when the value is unchanged. The derived
			// properties have no setters to raise their own, so a new derived property needs its
			// own line here or views bound to it won't refresh.
			set
			{
				_fontRate = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FontRate"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MessageSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CountSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KanjiSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HiraSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerNameSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerIMSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerNumberSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerUnitSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerStarSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AlphabetSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WordSpeedSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WordSpeedUnitSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerHeightGame"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerHeightResult"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerHeight1"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerHeight2"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerHeight3"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthWordCount"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumWordCount"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthSpeed"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumSpeed"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthAccuracy"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumAccuracy"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthTotalPoint"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumTotalPoint"));
			}
		}

		/// <summary>
		/// Sizes without the int cast keep fractions: at rate 1.25 MessageSize is 50, and
		/// PlayerNameSize is 20.
		/// </summary>
		public double MessageSize => 40 * FontRate;
		/// <summary>
		/// The int cast truncates toward zero: at rate 1.25 KanjiSize is (int)30 = 30 but HiraSize
		/// is (int)27.5 = 27, and at 1.5 CountSize is 300.
		/// </summary>
		public double CountSize => (int)(200 * FontRate);
		public double KanjiSize => (int)(24 * FontRate);
		public double HiraSize => (int)(22 * FontRate);
		public double AlphabetSize => (int)(24 * FontRate);
		public double WordSpeedSize => (int)(40 * FontRate);
		public double WordSpeedUnitSize => (int)(30 * FontRate);
		public double PlayerNameSize => 16 * FontRate;
		public double PlayerIMSize => 10 * FontRate;
		public double PlayerNumberSize => 22 * FontRate;
		public double PlayerUnitSize => 12 * FontRate;
		public double PlayerStarSize => 14 * FontRate;
		/// <summary>
		/// Heights are sums of the row parts: at rate 1 PlayerHeightGame is 30 + 20 = 50 and
		/// PlayerHeightResult is 30 + 15 + 20 = 65.
		/// </summary>
		public double PlayerHeightGame => PlayerHeight1 + PlayerHeight3;
		public double PlayerHeightResult => PlayerHeight1 + PlayerHeight2 + PlayerHeight3;
		public double PlayerHeight1 => 30 * FontRate;
		public double PlayerHeight2 => 15 * FontRate;
		public double PlayerHeight3 => 20 * FontRate;
		public double PlayerWidthWordCount => 75 * FontRate;
		public double PlayerWidthNumWordCount => 45 * FontRate;
		public double PlayerWidthSpeed => 95 * FontRate;
		public double PlayerWidthNumSpeed => 75 * FontRate;
		public double PlayerWidthAccuracy => 100 * FontRate;
		public double PlayerWidthNumAccuracy => 80 * FontRate;
		public double PlayerWidthTotalPoint => 110 * FontRate;
		public double PlayerWidthNumTotalPoint => 90 * FontRate;
	}
}
