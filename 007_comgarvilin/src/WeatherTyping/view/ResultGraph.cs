using Xamarin.Forms;

using com.garvilin.WeatherTyping.model.history;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The graph of a result's speed and accuracy word by word. The platform's renderer draws it
    /// (the WPF host's ResultGraphRenderer), told of each new result and player filter here.
    /// </summary>
    public class ResultGraph : View
    {
        public delegate void ResultChangedHandler(HistoryItem result);
        public delegate void FilterChangedHandler(HistoryItem.PlayerScore filter);

        public event ResultChangedHandler OnResultChanged;
        public event FilterChangedHandler OnFilterChanged;

        private HistoryItem _result;
        private HistoryItem.PlayerScore _filter;

        public HistoryItem Result
        {
            get { return _result; }
            set
            {
                _result = value;
                OnResultChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The one player to draw, or null for all.
        /// </summary>
        public HistoryItem.PlayerScore Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                OnFilterChanged?.Invoke(value);
            }
        }
    }
}
