/*
 * A WPF user control that plots one or more series of data points by scaling them from data units
 * into the pixel space of its `_main` panel. Each ChartLine holds raw points and optional labels
 * and turns them into screen points and labelled markers. LineChart.Update re-runs every line,
 * then rebuilds axis tick offsets and grid positions from MaxX, MaxY and the panel's current
 * actual size, and OnSizeChange calls it again whenever the size changes. The raw inputs (Points,
 * Labels, LeftAxis, BottomAxis) are plain lists that raise no events, so Update must be called
 * after they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// LineChart.xaml の相互作用ロジック
	/// </summary>
	public partial class LineChart : UserControl
	{

		/// <summary>
		/// One plotted series: Points stay in data units, and Update rewrites LinePointsUI and
		/// PointsUI in pixels using the owning chart's MaxX, MaxY and panel size, so each ChartLine
		/// must be built with the chart it belongs to.
		/// </summary>
		public class ChartLine : INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Owning chart, read on every Update for the scale and for `_main`'s actual width and
			/// height.
			/// </summary>
			private LineChart _chart;
			private Brush _lineBrush;
			private Brush _pointBrush;

			public ChartLine(LineChart chart)
			{
				_chart = chart;
				LinePointsUI = new PointCollection();
				PointsUI = new ObservableCollection<DataInfo>();
				// Defaults are red markers and a blue line; both setters raise PropertyChanged so
				// bound shapes pick up a new brush.
				PointBrush = new SolidColorBrush(Colors.Red);
				LineBrush = new SolidColorBrush(Colors.Blue);
			}


			public Brush LineBrush
			{
				get { return _lineBrush; }
				set
				{
					_lineBrush = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("LineBrush"));
				}
			}

			public Brush PointBrush
			{
				get { return _pointBrush; }
				set
				{
					_pointBrush = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("PointBrush"));
				}
			}


			/// <summary>
			/// Must be set before Update, which reads Count without a null check; null entries are
			/// skipped when plotting.
			/// </summary>
			public List<Point?> Points { get; set; }

			/// <summary>
			/// Optional per-point labels; when set, plotting stops at the shorter of Labels and
			/// Points.
			/// </summary>
			public List<string> Labels { get; set; }

			public ObservableCollection<DataInfo> PointsUI { get; set; }

			public struct DataInfo
			{
				public Point Pos { get; set; }
				public string Label { get; set; }
			}

			/// <summary>
			/// Update swaps in a new instance and raises PropertyChanged for it, which is how
			/// bindings learn of the new points.
			/// </summary>
			public PointCollection LinePointsUI { get; set; }

			public void Update()
			{
				LinePointsUI = new PointCollection();
				PointsUI.Clear();
				for (int i = 0; i < Points.Count; i++)
				{
					if (Labels != null)
					{
						// With labels present this stops at the first index Labels lacks, so
						// Labels[i] below never goes out of range.
						if (Labels.Count <= i || Points.Count <= i)
						{
							break;
						}
					}
					// Null points are skipped, and a zero MaxX or MaxY skips every point, avoiding
					// division by zero; with MaxY's default of 0 nothing is plotted until it is
					// set.
					if (Points[i].HasValue && _chart.MaxX != 0 && _chart.MaxY != 0)
					{
						var x = Points[i].Value.X * _chart._main.ActualWidth / _chart.MaxX;
						// Y is flipped because WPF y grows downward. Example: width 200, MaxX 100,
						// X 25 gives x 50; height 100, MaxY 50, Y 10 gives y 100 - 20 = 80.
						var y = _chart._main.ActualHeight - Points[i].Value.Y * _chart._main.ActualHeight / _chart.MaxY;
						LinePointsUI.Add(new Point(x, y));
						// The marker label is the matching Labels entry, or else the point's Y
						// value as text.
						PointsUI.Add(new DataInfo() { Label = Labels != null ? Labels[i] : Points[i].Value.Y + "", Pos = new Point(x, y) });
					}
				}
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("LinePointsUI"));
				}
			}


		}



		/// <summary>
		/// Fixed sizes of 40 and 30, read-only and independent of data.
		/// </summary>
		public double LeftAxisWidth
		{
			get
			{
				return 40;
			}
		}
		public double BottomAxisHeight
		{
			get
			{
				return 30;
			}
		}

		/// <summary>
		/// Data value mapped to the panel's full width, default 100; there is no change callback,
		/// so setting it does not re-run Update.
		/// </summary>
		public static readonly DependencyProperty MaxXProperty = DependencyProperty.Register("MaxX", typeof(double), typeof(LineChart), new PropertyMetadata((double)100));

		public double MaxX
		{
			get { return (double)GetValue(MaxXProperty); }
			set { SetValue(MaxXProperty, value); }
		}

		/// <summary>
		/// Data value mapped to the panel's top edge; the default 0 disables points, left ticks,
		/// bottom ticks and grid lines until it is set.
		/// </summary>
		public static readonly DependencyProperty MaxYProperty = DependencyProperty.Register("MaxY", typeof(double), typeof(LineChart), new PropertyMetadata((double)(double)0));

		public double MaxY
		{
			get { return (double)GetValue(MaxYProperty); }
			set { SetValue(MaxYProperty, value); }
		}
		public static readonly DependencyProperty LinesProperty = DependencyProperty.Register("Lines", typeof(ObservableCollection<ChartLine>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<ChartLine>()));

		public ObservableCollection<ChartLine> Lines
		{
			get { return (ObservableCollection<ChartLine>)GetValue(LinesProperty); }
			set { SetValue(LinesProperty, value); }
		}

		public static readonly DependencyProperty AxisBrushProperty = DependencyProperty.Register("AxisBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

		public Brush AxisBrush
		{
			get { return (Brush)GetValue(AxisBrushProperty); }
			set { SetValue(AxisBrushProperty, value); }
		}

		public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

		public Brush BackgroundBrush
		{
			get { return (Brush)GetValue(BackgroundBrushProperty); }
			set { SetValue(BackgroundBrushProperty, value); }
		}


		/// <summary>
		/// Data Y values used for left tick labels and horizontal grid lines.
		/// </summary>
		public List<double> LeftAxis { get; set; }

		public class AxisScale
		{
			public string Label { get; set; }
			public double Offset { get; set; }
		}

		public static readonly DependencyProperty LeftAxisUIProperty = DependencyProperty.Register("LeftAxisUI", typeof(ObservableCollection<AxisScale>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<AxisScale>()));

		public ObservableCollection<AxisScale> LeftAxisUI
		{
			get { return (ObservableCollection<AxisScale>)GetValue(LeftAxisUIProperty); }
			set { SetValue(LeftAxisUIProperty, value); }
		}

		public static readonly DependencyProperty ShowLeftAxisProperty = DependencyProperty.Register("ShowLeftAxis", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));

		public Visibility ShowLeftAxis
		{
			get { return (Visibility)GetValue(ShowLeftAxisProperty); }
			set { SetValue(ShowLeftAxisProperty, value); }
		}






		/// <summary>
		/// Data X values used for bottom tick labels and vertical grid lines.
		/// </summary>
		public List<double> BottomAxis { get; set; }

		public static readonly DependencyProperty BottomAxisUIProperty = DependencyProperty.Register("BottomAxisUI", typeof(ObservableCollection<AxisScale>), typeof(LineChart), new PropertyMetadata(new ObservableCollection<AxisScale>()));

		public ObservableCollection<AxisScale> BottomAxisUI
		{
			get { return (ObservableCollection<AxisScale>)GetValue(BottomAxisUIProperty); }
			set { SetValue(BottomAxisUIProperty, value); }
		}

		public static readonly DependencyProperty ShowBottomAxisProperty = DependencyProperty.Register("ShowBottomAxis", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));

		public Visibility ShowBottomAxis
		{
			get { return (Visibility)GetValue(ShowBottomAxisProperty); }
			set { SetValue(ShowBottomAxisProperty, value); }
		}



		public static readonly DependencyProperty GridBrushProperty = DependencyProperty.Register("GridBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

		public Brush GridBrush
		{
			get { return (Brush)GetValue(GridBrushProperty); }
			set { SetValue(GridBrushProperty, value); }
		}
		/// <summary>
		/// Pixel offsets that Update clears and refills in place, so bindings to this instance stay
		/// valid.
		/// </summary>
		public ObservableCollection<double> HorizontalGrid { get; set; }

		public ObservableCollection<double> VerticalGrid { get; set; }


		public static readonly DependencyProperty ShowOriginProperty = DependencyProperty.Register("ShowOrigin", typeof(Visibility), typeof(LineChart), new PropertyMetadata(Visibility.Visible));

		public Visibility ShowOrigin
		{
			get { return (Visibility)GetValue(ShowOriginProperty); }
			set { SetValue(ShowOriginProperty, value); }
		}

		public static readonly DependencyProperty OriginProperty = DependencyProperty.Register("Origin", typeof(string), typeof(LineChart), new PropertyMetadata("0"));

		public string Origin
		{
			get { return (string)GetValue(OriginProperty); }
			set { SetValue(OriginProperty, value); }
		}


		/// <summary>
		/// Collections are created per instance before InitializeComponent because the registered
		/// defaults are single instances that would otherwise be shared by every chart.
		/// </summary>
		public LineChart()
		{
			Lines = new ObservableCollection<ChartLine>();
			LeftAxisUI = new ObservableCollection<AxisScale>();
			BottomAxisUI = new ObservableCollection<AxisScale>();
			HorizontalGrid = new ObservableCollection<double>();
			VerticalGrid = new ObservableCollection<double>();

			InitializeComponent();
			// Bindings in the XAML resolve against this control's properties.
			_root.DataContext = this;
		}

		/// <summary>
		/// Every offset depends on `_main`'s actual size, so a resize recomputes all of them.
		/// </summary>
		private void OnSizeChange(object sender, SizeChangedEventArgs e)
		{
			Update();
		}

		/// <summary>
		/// Runs each line first, then left ticks, bottom ticks, horizontal grid and vertical grid;
		/// each UI collection is cleared first, so repeated calls don't accumulate entries.
		/// </summary>
		public void Update()
		{
			foreach (var line in Lines)
			{
				line.Update();
			}
			LeftAxisUI.Clear();
			if (LeftAxis != null)
			{
				foreach (var axis in LeftAxis)
				{
					if (MaxY != 0)
					{
						// Same flipped mapping as a point's Y: height 100, MaxY 50, tick 25 gives
						// offset 50.
						var h = _main.ActualHeight - ((axis * _main.ActualHeight) / MaxY);
						LeftAxisUI.Add(new AxisScale() { Offset = h, Label = axis.ToString() });
					}
				}
			}

			BottomAxisUI.Clear();
			if (BottomAxis != null)
			{
				foreach (var axis in BottomAxis)
				{
					// Added only when both MaxX and MaxY are nonzero; with MaxX 100 and width 300,
					// tick 20 lands at 60.
					if (MaxY != 0 && MaxX != 0)
					{
						var w = (axis * _main.ActualWidth) / MaxX;
						BottomAxisUI.Add(new AxisScale() { Offset = w, Label = axis.ToString() });
					}
				}
			}

			HorizontalGrid.Clear();
			if (LeftAxis != null)
			{
				foreach (var axis in LeftAxis)
				{
					// A grid line is added only when MaxY is nonzero and differs from the panel
					// height in pixels.
					if (MaxY != 0 && _main.ActualHeight != MaxY)
					{
						var h = _main.ActualHeight - ((axis * _main.ActualHeight) / MaxY);
						HorizontalGrid.Add(h);
					}
				}
			}
			VerticalGrid.Clear();
			if (BottomAxis != null)
			{
				foreach (var axis in BottomAxis)
				{
					// Likewise, a line is added only when MaxX is nonzero and differs from the
					// panel width.
					if (MaxX != 0 && _main.ActualWidth != MaxX)
					{
						var w = (axis * _main.ActualWidth) / MaxX;
						VerticalGrid.Add(w);
					}
				}
			}
		}

	}
}
