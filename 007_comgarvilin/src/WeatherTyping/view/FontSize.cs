/*
 * Holds one shared scale factor, FontRate, and derives every font size, row height, column width
 * and margin for the player and game displays by multiplying fixed base values by it. Views bind
 * to the static Instance. The derived values are read-only getters with no storage, so the
 * FontRate setter raises PropertyChanged for FontRate and for each derived property name, which
 * makes bindings read them again. Some sizes are cut to whole numbers through an int cast, while
 * others keep the fractional result. Nothing is cached, so each read recomputes from the current
 * rate.
 */
using com.garvilin.WeatherTyping.game;
using System.ComponentModel;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public class FontSize : INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared instance the views bind to; it is created once in the static constructor, and
        /// only this class can replace it.
        /// </summary>
        public static FontSize Instance { get; private set; }
        static FontSize()
        {
            Instance = new FontSize();
        }
        /// <summary>
        /// Backing value for FontRate, where 1.0 gives the base sizes unchanged. Writing this field
        /// directly raises no notifications, so bound views keep their old sizes until FontRate is
        /// next set.
        /// </summary>
        public double _fontRate = 1.0;
        public double FontRate
        {
            get
            {
                return _fontRate;
            }
            set
            {
                // The value is stored first so that handlers reading derived properties during the
                // notifications below already see the new rate. There is no equality check, so
                // assigning the current value still raises every notification.
                _fontRate = value;
                // Each derived property needs its own notification because none of them has a
                // setter that could raise it. A name left out of this list would keep its bound
                // views at the old size after a rate change, and each string must match the
                // property name exactly.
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
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthName"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthWordCount"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumWordCount"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthSpeed"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumSpeed"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthAccuracy"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumAccuracy"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthTotalPoint"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerWidthNumTotalPoint"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerUnitMargin"));
            }
        }
        public double MessageSize
        {
            get
            {
                return 40 * FontRate;
            }
        }
        public double CountSize
        {
            get
            {
                // The int cast truncates toward zero: at rate 1.25, 170 * 1.25 = 212.5 is returned
                // as 212.
                return (int)(170 * FontRate);
            }
        }
        public double KanjiSize
        {
            get
            {
                // Truncated like CountSize: at rate 1.25, 22 * 1.25 = 27.5 becomes 27, while
                // PlayerNumberSize, which also starts from 22, keeps 27.5.
                return (int)(22 * FontRate);
            }
        }
        public double HiraSize
        {
            get
            {
                return (int)(20 * FontRate);
            }
        }
        public double AlphabetSize
        {
            get
            {
                return (int)(22 * FontRate);
            }
        }
        public double WordSpeedSize
        {
            get
            {
                return (int)(40 * FontRate);
            }
        }
        public double WordSpeedUnitSize
        {
            get
            {
                return (int)(30 * FontRate);
            }
        }
        public double PlayerNameSize
        {
            get
            {
                // The player-panel sizes from here on keep fractions: at rate 1.25 this is 15, and
                // PlayerIMSize is 10.
                return 12 * FontRate;
            }
        }
        public double PlayerIMSize
        {
            get
            {
                return 8 * FontRate;
            }
        }
        public double PlayerNumberSize
        {
            get
            {
                return 22 * FontRate;
            }
        }
        public double PlayerUnitSize
        {
            get
            {
                return 12 * FontRate;
            }
        }
        public double PlayerStarSize
        {
            get
            {
                return 8 * FontRate;
            }
        }
        public double PlayerHeightGame
        {
            get
            {
                // Sum of the three row heights: 21 + 12 + 12 = 45 at rate 1.0, or 67.5 at rate
                // 1.5.
                return PlayerHeight1 + PlayerHeight2 + PlayerHeight3;
            }
        }
        public double PlayerHeightResult
        {
            get
            {
                // Same sum as PlayerHeightGame, kept as a separate bindable name that the FontRate
                // setter also notifies.
                return PlayerHeight1 + PlayerHeight2 + PlayerHeight3;
            }
        }
        public double PlayerHeight1
        {
            get
            {
                return 21 * FontRate;
            }
        }
        public double PlayerHeight2
        {
            get
            {
                return 12 * FontRate;
            }
        }
        public double PlayerHeight3
        {
            get
            {
                return 12 * FontRate;
            }
        }
        public double PlayerWidthName
        {
            get
            {
                // Player-table column widths scale linearly with no truncation; at rate 1.5 this
                // name column is 150.
                return 100 * FontRate;
            }
        }
        public double PlayerWidthWordCount
        {
            get
            {
                return 85 * FontRate;
            }
        }
        public double PlayerWidthNumWordCount
        {
            get
            {
                return 45 * FontRate;
            }
        }
        public double PlayerWidthSpeed
        {
            get
            {
                return 105 * FontRate;
            }
        }
        public double PlayerWidthNumSpeed
        {
            get
            {
                return 85 * FontRate;
            }
        }
        public double PlayerWidthAccuracy
        {
            get
            {
                return 100 * FontRate;
            }
        }
        public double PlayerWidthNumAccuracy
        {
            get
            {
                return 80 * FontRate;
            }
        }
        public double PlayerWidthTotalPoint
        {
            get
            {
                return 110 * FontRate;
            }
        }
        public double PlayerWidthNumTotalPoint
        {
            get
            {
                return 90 * FontRate;
            }
        }
        public Thickness PlayerUnitMargin
        {
            get
            {
                // Only the top margin scales, while left stays 2 and right and bottom stay 0. At
                // rate 1.5 the margin is (2, 15, 0, 0), and a new Thickness is built on each read.
                return new Thickness(2, 10 * FontRate, 0, 0);
            }
        }
    }
}
