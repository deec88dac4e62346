/*
 * A WPF line chart that maps data values onto the pixel size of its _main element. Each ChartLine
 * holds raw Points and optional Labels and turns them into pixel positions. LineChart.Update runs
 * on every size change: it refreshes each line, then rebuilds the axis tick labels and grid
 * offsets from LeftAxis and BottomAxis. X scales as value * ActualWidth / MaxX, and Y is flipped
 * as ActualHeight - value * ActualHeight / MaxY so that larger values sit higher. Nothing is
 * plotted while MaxX or MaxY is zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;

namespace com.garvilin.Common.UI.WPF
{
    /// <summary>
    /// LineChart.xaml の相互作用ロジック
    /// </summary>
    public partial class LineChart : UserControl
    {
        /// <summary>
        /// MaxX defaults to 100 but MaxY defaults to 0. While MaxY stays 0, Update skips every
        /// point, every left and bottom tick and every horizontal grid line.
        /// </summary>
        public static readonly DependencyProperty MaxXProperty = DependencyProperty.Register("MaxX", typeof(double), typeof(LineChart), new PropertyMetadata(100.0));
        public static readonly DependencyProperty MaxYProperty = DependencyProperty.Register("MaxY", typeof(double), typeof(LineChart), new PropertyMetadata(0.0));

        /// <summary>
        /// The collection given as a metadata default is one instance shared by all charts. The
        /// constructor replaces it, and the axis UI collections, with fresh ones for each chart.
        /// </summary>
        public static readonly DependencyProperty LinesProperty = DependencyProperty.Register("Lines", typeof(ObservableCollection<ChartLine>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<ChartLine>()));

        public static readonly DependencyProperty AxisBrushProperty = DependencyProperty.Register("AxisBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

        public static readonly DependencyProperty LeftAxisUIProperty = DependencyProperty.Register("LeftAxisUI", typeof(ObservableCollection<AxisScale>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<AxisScale>()));
        public static readonly DependencyProperty ShowLeftAxisProperty = DependencyProperty.Register("ShowLeftAxis", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty BottomAxisUIProperty = DependencyProperty.Register("BottomAxisUI", typeof(ObservableCollection<AxisScale>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<AxisScale>()));

        public static readonly DependencyProperty ShowBottomAxisProperty = DependencyProperty.Register("ShowBottomAxis", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty GridBrushProperty = DependencyProperty.Register("GridBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

        public static readonly DependencyProperty ShowOriginProperty = DependencyProperty.Register("ShowOrigin", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register("Origin", typeof(String), typeof(LineChart), new PropertyMetadata("0"));

        /// <summary>
        /// Fixed sizes of the axis areas in device-independent units. These getters return
        /// constants and raise no change notification.
        /// </summary>
        public double LeftAxisWidth { get { return 30; } }
        public GridLength LeftAxisArea { get { return new GridLength(30); } }
        public double BottomAxisHeight { get { return 30; } }

        public double MaxX { get { return (double)GetValue(MaxXProperty); } set { SetValue(MaxXProperty, value); } }
        public double MaxY { get { return (double)GetValue(MaxYProperty); } set { SetValue(MaxYProperty, value); } }

        /// <summary>
        /// One plotted series. It keeps its chart because its pixel positions depend on the chart's
        /// MaxX, MaxY and the current size of _main.
        /// </summary>
        public class ChartLine : INotifyPropertyChanged
        {
            private LineChart _chart;


            private object _tag = null;
            private Visibility _isVisible = Visibility.Visible;
            private Brush _lineBrush;
            private Brush _pointBrush;

            public event PropertyChangedEventHandler PropertyChanged;

            public ChartLine(LineChart chart)
            {
                _chart = chart;
                LinePointsUI = new PointCollection();
                PointsUI = new ObservableCollection<DataInfo>();
                PointBrush = new SolidColorBrush(Colors.Red);
                LineBrush = new SolidColorBrush(Colors.Blue);
            }

            public object Tag { get { return _tag; } set { _tag = value; } }
            public Visibility IsVisible
            {
                get { return _isVisible; }
                set
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisible"));
                }
            }
            public Brush LineBrush
            {
                get { return _lineBrush; }
                set
                {
                    _lineBrush = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LineBrush"));
                }
            }
            public Brush PointBrush
            {
                get { return _pointBrush; }
                set
                {
                    _pointBrush = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PointBrush"));
                }
            }
            /// <summary>
            /// Raw data in chart units, and it must be non-null before Update runs. A null entry is
            /// skipped, so the line runs straight from the previous present point to the next one.
            /// </summary>
            public List<Point?> Points { get; set; }
            /// <summary>
            /// Optional text for each point. When Labels is null, each point is labeled with its Y
            /// value.
            /// </summary>
            public List<string> Labels { get; set; }
            public ObservableCollection<DataInfo> PointsUI { get; set; }
            public PointCollection LinePointsUI { get; set; }

            public struct DataInfo
            {
                public Point Pos { get; set; }
                public string Label { get; set; }
            }

            public void Update()
            {
                // A new PointCollection is built instead of clearing the old one, and the change
                // is announced at the end so bindings pick up the new instance. PointsUI is
                // observable, so it is refilled in place instead.
                LinePointsUI = new PointCollection();
                PointsUI.Clear();
                for (int i = 0; i < Points.Count; i++)
                {
                    // When Labels is set but shorter than Points, plotting stops at the first
                    // point without a label. For example, 5 points with 3 labels plot only the
                    // first 3.
                    if (Labels != null && (Labels.Count <= i || Points.Count <= i))
                    {
                        break;
                    }
                    if (Points[i].HasValue && _chart.MaxX != 0 && _chart.MaxY != 0)
                    {
                        // Example: with ActualWidth 200 and MaxX 100, the point (25, 10) gives x =
                        // 50. With ActualHeight 100 and MaxY 50, y = 100 - 10*100/50 = 80, which
                        // is 20 pixels above the bottom.
                        var x = Points[i].Value.X * _chart._main.ActualWidth / _chart.MaxX;
                        var y = _chart._main.ActualHeight - Points[i].Value.Y * _chart._main.ActualHeight / _chart.MaxY;
                        LinePointsUI.Add(new Point(x, y));
                        PointsUI.Add(new DataInfo {
                          Label = Labels == null ? Points[i].Value.Y.ToString() : Labels[i],
                            Pos = new Point(x, y)
                        });
                    }
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LinePointsUI"));
            }
        }

        /// <summary>
        /// Tick values in Y chart units. This is a plain list, so edits show only after the next
        /// Update.
        /// </summary>
        public List<double> LeftAxis { get; set; }
        public ObservableCollection<AxisScale> LeftAxisUI { get { return (ObservableCollection<AxisScale>)GetValue(LeftAxisUIProperty); } set { SetValue(LeftAxisUIProperty, value); } }
        public Visibility ShowLeftAxis { get { return (Visibility)GetValue(ShowLeftAxisProperty); } set { SetValue(ShowLeftAxisProperty, value); } }
        /// <summary>
        /// Tick values in X chart units. Like LeftAxis, it is read only by Update.
        /// </summary>
        public List<double> BottomAxis { get; set; }
        public ObservableCollection<AxisScale> BottomAxisUI { get { return (ObservableCollection<AxisScale>)GetValue(BottomAxisUIProperty); } set { SetValue(BottomAxisUIProperty, value); } }
        public Visibility ShowBottomAxis { get { return (Visibility)GetValue(ShowBottomAxisProperty); } set { SetValue(ShowBottomAxisProperty, value); } }

        public Brush AxisBrush { get { return (Brush)GetValue(AxisBrushProperty); } set { SetValue(AxisBrushProperty, value); } }
        public Brush BackgroundBrush { get { return (Brush)GetValue(BackgroundBrushProperty); } set { SetValue(BackgroundBrushProperty, value); } }
        public ObservableCollection<ChartLine> Lines { get { return (ObservableCollection<ChartLine>)GetValue(LinesProperty); } set { SetValue(LinesProperty, value); } }
        public Brush GridBrush { get { return (Brush)GetValue(GridBrushProperty); } set { SetValue(GridBrushProperty, value); } }
        /// <summary>
        /// Pixel offsets that Update produces from the axis lists. The properties themselves are
        /// never reassigned after construction; only their contents change.
        /// </summary>
        public ObservableCollection<double> HorizontalGrid { get; set; }
        public ObservableCollection<double> VerticalGrid { get; set; }
        public Visibility ShowOrigin { get { return (Visibility)GetValue(ShowOriginProperty); } set { SetValue(ShowOriginProperty, value); } }
        public String Origin { get { return (String)GetValue(OriginProperty); } set { SetValue(OriginProperty, value); } }

        /// <summary>
        /// A tick label and its pixel offset along its axis: measured from the top for the left
        /// axis and from the left for the bottom axis.
        /// </summary>
        public class AxisScale
        {
            public string Label { get; set; }
            public double Offset { get; set; }
        }

        public LineChart()
        {
            // Each instance gets its own collections here, before the XAML is loaded, instead of
            // the shared metadata defaults.
            LeftAxisUI = new ObservableCollection<AxisScale>();
            BottomAxisUI = new ObservableCollection<AxisScale>();
            Lines = new ObservableCollection<ChartLine>();
            HorizontalGrid = new ObservableCollection<double>();
            VerticalGrid = new ObservableCollection<double>();
            InitializeComponent();
            _root.DataContext = this;
        }

        /// <summary>
        /// A resize changes ActualWidth and ActualHeight, so every pixel position is recomputed.
        /// </summary>
        private void OnSizeChange(object sender, SizeChangedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Updates the lines first, then clears and rebuilds the axis labels and grid offsets with
        /// the same scaling as ChartLine.Update, so ticks line up with plotted points. Changes to
        /// Points, LeftAxis, BottomAxis, MaxX or MaxY take effect only when this runs.
        /// </summary>
        public void Update()
        {
            foreach (var l in Lines)
            {
                l.Update();
            }
            LeftAxisUI.Clear();
            if (LeftAxis != null)
            {
                foreach (var h in LeftAxis)
                {
                    if (MaxY != 0)
                    {
                        // The offset is measured from the top. With ActualHeight 100 and MaxY 50,
                        // a tick at 25 sits at 50.
                        double y = _main.ActualHeight - h * _main.ActualHeight / MaxY;
                        LeftAxisUI.Add(new AxisScale { Offset = y, Label = h.ToString() });
                    }
                }
            }
            BottomAxisUI.Clear();
            if (BottomAxis != null)
            {
                foreach (var v in BottomAxis)
                {
                    // Bottom ticks are also withheld while MaxY is zero, just as the lines plot
                    // nothing in that case.
                    if (MaxY != 0 && MaxX != 0)
                    {
                        var x = v * _main.ActualWidth / MaxX;
                        BottomAxisUI.Add(new AxisScale { Offset = x, Label = v.ToString() });
                    }
                }
            }
            HorizontalGrid.Clear();
            if (LeftAxis != null)
            {
                foreach (var h in LeftAxis)
                {
                    if (MaxY != 0 && _main.ActualHeight != MaxY)
                    {
                        // The same offset as the matching left-axis tick, so each grid line passes
                        // through its label.
                        HorizontalGrid.Add(_main.ActualHeight - (h * _main.ActualHeight / MaxY));
                    }
                }
            }

            VerticalGrid.Clear();
            if (BottomAxis != null)
            {
                foreach (var v in BottomAxis)
                {
                    if (MaxX != 0 && _main.ActualWidth != MaxX)
                    {
                        // The same offset as the matching bottom-axis tick.
                        VerticalGrid.Add(v * _main.ActualWidth / MaxX);
                    }
                }
            }
        }
    }
}
