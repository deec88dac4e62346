/*
 * Turns a HistoryItem into chart lines for the LineChart base, one per player score, with words
 * along x and speed along y; the Filter setter then hides every line but the chosen player's.
 */
namespace com.garvilin.WeatherTyping.view.WPF
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using com.garvilin.Common.UI.WPF;
    using com.garvilin.WeatherTyping.model.history;

    /// <summary>
    /// The WPF control of the result graph: each player's speed per word as a line; a filter
    /// shows one player's line alone.
    /// </summary>
    public class ResultGraph : LineChart
    {
        private HistoryItem _result;
        private HistoryItem.PlayerScore _filter;

        public HistoryItem Result
        {
            get { return _result; }
            set
            {
                _result = value;
                var lines = new ObservableCollection<ChartLine>();
                double max = 0;
                // A null result gives an empty list, clearing the graph of lines.
                foreach (HistoryItem.PlayerScore score in _result?.PlayerScores.ToList() ?? new System.Collections.Generic.List<Common.UI.ISmartListItem>())
                {
                    var history = score.SpeedHistory ?? new System.Collections.Generic.List<int?>();
                    // Entry i is drawn at x = i + 1 and a null entry leaves a gap, so a history of
                    // 120, null, 90 gives points at x 1 and 3.
                    lines.Add(new ChartLine(this)
                    {
                        Tag = score,
                        LineBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(score.Color.R, score.Color.G, score.Color.B)),
                        Points = history.Select((x, i) => x == null ? (Point?)null : new Point(i + 1, x.Value)).ToList(),
                    });
                    // Max over int? skips nulls and gives null for an empty or all-null history,
                    // which counts as 0.
                    max = System.Math.Max(max, history.Max() ?? 0);
                }
                // MaxX stays at least 1 even when no line has points.
                MaxX = System.Math.Max(1, lines.Select(x => x.Points.Count).DefaultIfEmpty(0).Max());
                MaxY = max;
                Lines = lines;
                // Reapplying the kept filter sets the new lines' visibility and redraws through
                // Update.
                Filter = _filter;
            }
        }

        public HistoryItem.PlayerScore Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                foreach (var line in Lines)
                {
                    // A line shows when no filter is set or its Tag is the very score object given
                    // as the filter.
                    line.IsVisible = _filter == null || line.Tag == _filter ? Visibility.Visible : Visibility.Collapsed;
                }
                Update();
            }
        }
    }
}
