/*
 * Saves and restores window bounds, star-sized grid row and column sizes, and list view column
 * widths through a Config section. Callers register entries with default values in the three
 * public lists, call ReadConfig to replace those defaults with stored values, then call the Init
 * methods to apply them to controls. Before saving, the Update methods copy the live sizes back
 * into the entries and WriteConfig stores them. Entries are matched to controls by the element's
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.UI.WPF {
	/// <summary>
	/// ウィンドウサイズを管理するクラス
	/// </summary>
    public class WindowSizeManager {
		/// <summary>
		/// コンストラクタで与えられた設定保管クラス
		/// </summary>
        private Config _config;
		/// <summary>
		/// コンストラクタで与えられた設定セクション
		/// </summary>
        private string _section;
        
        /// <summary>
        /// 管理ウィンドウ情報
        /// </summary>
        public List<WindowInformation> Windows { get; set; }

        /// <summary>
        /// 管理表示スプリッター情報
        /// </summary>
        public List<SplitterInformation> Splitters { get; set; }

        /// <summary>
        /// 管理リストビュー表示情報
        /// </summary>
        public List<ColumnInformation> Columns { get; set; }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="config">設定保管クラス</param>
        /// <param name="section">Configクラスの設定セクション</param>
        public WindowSizeManager(Config config, string section) {
            _config = config;
            _section = section;
            // The lists start empty; ReadConfig and WriteConfig only touch entries the caller has
            // added.
            this.Windows = new List<WindowInformation>();
            this.Splitters = new List<SplitterInformation>();
            this.Columns = new List<ColumnInformation>();
        }
        
        /// <summary>
        /// 設定ファイル読込
        /// </summary>
        public void ReadConfig() {
            foreach (var i in this.Windows) {
                // Keys are the window name plus a suffix, so a window named Main uses MainX,
                // MainY, MainWidth and MainHeight; the current rectangle, truncated to int, is the
                // default when a key is absent.
                int x = _config.GetInt(_section, i.WindowName + "X", (int)i.PosAndSize.Left);
                int y = _config.GetInt(_section, i.WindowName + "Y", (int)i.PosAndSize.Top);
                int w = _config.GetInt(_section, i.WindowName + "Width", (int)i.PosAndSize.Width);
                int h = _config.GetInt(_section, i.WindowName + "Height", (int)i.PosAndSize.Height);

                // The virtual screen spans all monitors, so a position saved on a secondary
                // monitor stays valid.
                Rect virtualBounds = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                    SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

                // With a single rectangle these comparisons just copy its edges, unless its left
                // or top exceeds 1000000 or its right or bottom is below 0.
                double left = 1000000.0;
                double top = 1000000.0;
                double right = 0.0;
                double bottom = 0.0;

                if (virtualBounds.Left < left)
                    left = virtualBounds.Left;

                if (virtualBounds.Top < top)
                    top = virtualBounds.Top;

                if (right < virtualBounds.Left + virtualBounds.Width)
                    right = virtualBounds.Left + virtualBounds.Width;

                if (bottom < virtualBounds.Top + virtualBounds.Height)
                    bottom = virtualBounds.Top + virtualBounds.Height;

                // Positions left of or above the virtual screen are moved to its edge.
                if (x < left)
                    x = (int)left;

                if (y < top)
                    y = (int)top;

                // A negative stored size falls back to the registered default size.
                if (w < 0)
                    w = (int)i.PosAndSize.Width;

                if (h < 0)
                    h = (int)i.PosAndSize.Height;

                // A window reaching past the right or bottom edge is shifted back by the
                // overshoot; with a screen from 0 to 1920, x 1800 and width 400 become x 1520.
                // This runs after the left clamp, so a window wider than the screen ends left of
                // it.
                if (right < x + w)
                    x = x - ((int)((x + w) - right));

                if (bottom < y + h)
                    y = y - ((int)((y + h) - bottom));

                i.PosAndSize = new Rect(x, y, w, h);
            }

            foreach (var i in this.Splitters) {
                // Grid sizes use keys made of grid name, index and suffix, so column 1 of grid
                // Split is Split1Width; null entries mark non-star sizes and are neither read nor
                // written.
                for (int c = 0; c < i.Widths.Count(); c++) {
					if ( i.Widths[c] != null ) {
						// Stored values are ints, so a star size of 1.5 comes back as 1.
						i.Widths[c] = _config.GetInt(_section, i.GridName + c.ToString() + "Width", (int)i.Widths[c].Value);
					} else {
						i.Widths[c] = null;
					}
                }
                for (int r = 0; r < i.Heights.Count(); r++) {
					if ( i.Heights[r] != null ) {
						i.Heights[r] = _config.GetInt(_section, i.GridName + r.ToString() + "Height", (int)i.Heights[r].Value);
					} else {
						i.Heights[r] = null;
					}
                }
            }

            foreach (var i in this.Columns) {
                for (int c = 0; c < i.ColumnInfo.Count(); c++) {
                    // Column widths use the list view name plus the column index, such as
                    // ListA0Width.
                    i.ColumnInfo[c].Width = _config.GetInt(_section, i.SmartListViewName + c.ToString() + "Width", (int)i.ColumnInfo[c].Width);
                }
            }
        }

        /// <summary>
        /// 設定ファイル保存
        /// </summary>
        public void WriteConfig() {
            foreach (var i in this.Windows) {
                _config.SetInt(_section, i.WindowName + "X", (int)i.PosAndSize.Left);
                _config.SetInt(_section, i.WindowName + "Y", (int)i.PosAndSize.Top);
                _config.SetInt(_section, i.WindowName + "Width", (int)i.PosAndSize.Width);
                _config.SetInt(_section, i.WindowName + "Height", (int)i.PosAndSize.Height);
            }

            foreach (var i in this.Splitters) {
                for (int c = 0; c < i.Widths.Count(); c++) {
                    if (i.Widths[c] != null) {
                        // A null size writes no key, so any value stored earlier stays in the
                        // config.
                        _config.SetInt(_section, i.GridName + c.ToString() + "Width", (int)i.Widths[c]);
                    }
                }
                for (int r = 0; r < i.Heights.Count(); r++) {
                    if (i.Heights[r] != null) {
                        _config.SetInt(_section, i.GridName + r.ToString() + "Height", (int)i.Heights[r]);
                    }
                }
            }

            foreach (var i in this.Columns) {
                for (int c = 0; c < i.ColumnInfo.Count(); c++) {
                    // The caller must set every entry's ColumnInfo, because ColumnInformation does
                    // not create the list.
                    _config.SetInt(_section, i.SmartListViewName + c.ToString() + "Width", (int)i.ColumnInfo[c].Width);
                }
            }
        }

        /// <summary>
        /// ウィンドウの大きさの初期化
        /// </summary>
        /// <param name="w">ウィンドウ</param>
        public void WindowInit(Window w) {
            // Only the first entry with the window's Name is used; without one the window keeps
            // its own size.
            var winfo = this.Windows.Where(x => x.WindowName == w.Name);
            if (0 < winfo.Count()) {
                w.Left = winfo.First().PosAndSize.Left;
                w.Top = winfo.First().PosAndSize.Top;
                w.Width = winfo.First().PosAndSize.Width;
                w.Height = winfo.First().PosAndSize.Height;
            }
        }

        /// <summary>
        /// ウィンドウの大きさの更新
        /// </summary>
        /// <param name="w">ウィンドウ</param>
        public void WindowUpdate(Window w) {
            var winfo = this.Windows.Where(x => x.WindowName == w.Name);
            if (0 < winfo.Count()) {
                // The window's current Left, Top, Width and Height replace the entry's rectangle
                // for the next WriteConfig.
                winfo.First().PosAndSize = new Rect(w.Left, w.Top, w.Width, w.Height);
            }
        }

        /// <summary>
        /// 分割表示の初期化
        /// </summary>
        /// <param name="s">分割表示</param>
        public void SplitterInit(Grid s) {
            // Each saved index must exist in the grid's definitions. Values become star units, so
            // 2 and 1 split the space two to one.
            var sinfo = this.Splitters.FirstOrDefault(x => x.GridName == s.Name);
            if (sinfo != null) {
                for (int c = 0; c < sinfo.Widths.Count(); c++) {
                    if (sinfo.Widths[c] != null) {
                        s.ColumnDefinitions[c].Width = new GridLength((double)sinfo.Widths[c], GridUnitType.Star);
                    }
                }
                for (int r = 0; r < sinfo.Heights.Count(); r++) {
                    if (sinfo.Heights[r] != null) {
                        s.RowDefinitions[r].Height = new GridLength((double)sinfo.Heights[r], GridUnitType.Star);
                    }
                }
            }
        }

        /// <summary>
        /// 分割表示の更新
        /// </summary>
        /// <param name="s">分割表示</param>
        public void SplitterUpdate(Grid s) {
			if (this.Splitters.Count == 0) {
				return;
			}
            var sinfo = this.Splitters.FirstOrDefault(x => x.GridName == s.Name);
            if (sinfo != null) {
                for (int c = 0; c < sinfo.Widths.Count(); c++) {
                    // Only star sizes are captured; auto and pixel sizes are recorded as null so
                    // Init and WriteConfig skip them.
                    if (s.ColumnDefinitions[c].Width.IsStar) {
                        sinfo.Widths[c] = s.ColumnDefinitions[c].Width.Value;
                    }
                    else {
                        sinfo.Widths[c] = null;
                    }
                }
                for (int r = 0; r < sinfo.Heights.Count(); r++) {
                    if (s.RowDefinitions[r].Height.IsStar) {
                        sinfo.Heights[r] = s.RowDefinitions[r].Height.Value;
                    }
                    else {
                        sinfo.Heights[r] = null;
                    }
                }
            }
        }

        /// <summary>
        /// カラム表示の初期化
        /// </summary>
        /// <param name="v">スマートリストビュー</param>
        public void ColumnInit(SmartListView v) {
            var cinfo = this.Columns.FirstOrDefault(x => x.SmartListViewName == v.Name);
            if (cinfo != null) {
                // The SmartListView's View.View must hold a GridView, and the entry may not list
                // more columns than the GridView has.
                var gv = (GridView)v.View.View;
                for (int c = 0; c < cinfo.ColumnInfo.Count(); c++) {
                    // Zero or negative widths leave the column's own width in place.
                    if (0 < cinfo.ColumnInfo[c].Width) {
                        gv.Columns[c].Width = cinfo.ColumnInfo[c].Width;
                    }
                }
            }
        }

        /// <summary>
        /// カラム表示の更新
        /// </summary>
        /// <param name="v">スマートリストビュー</param>
        public void ColumnUpdate(SmartListView v) {
            var cinfo = this.Columns.FirstOrDefault(x => x.SmartListViewName == v.Name);
            if (cinfo != null) {
                var gv = (GridView)v.View.View;
                for (int c = 0; c < cinfo.ColumnInfo.Count(); c++) {
                    // Widths are copied for every registered index, including columns the user did
                    // not resize.
                    cinfo.ColumnInfo[c].Width = gv.Columns[c].Width;
                }
            }
        }

		/// <summary>
		/// 対象ウィンドウ情報
		/// </summary>
        public class WindowInformation {
            public string WindowName { get; set; }
            public Rect PosAndSize { get; set; }
        }

		/// <summary>
		/// 対象スプリッター情報
		/// </summary>
        public class SplitterInformation {
            public string GridName { get; set; }
            /// <summary>
            /// There is one entry per grid column, in order; null means the column is not saved.
            /// </summary>
            public List<double?> Widths { get; set; }
            public List<double?> Heights { get; set; }

            public SplitterInformation() {
                this.Widths = new List<double?>();
                this.Heights = new List<double?>();
            }
        }

		/// <summary>
		/// カラム幅
		/// </summary>
        public class Column {
            public double Width { get; set; }
        }

		/// <summary>
		/// 対象カラム情報
		/// </summary>
        public class ColumnInformation {
            public string SmartListViewName { get; set; }
            public List<Column> ColumnInfo { get; set; }
        }
    }
}
