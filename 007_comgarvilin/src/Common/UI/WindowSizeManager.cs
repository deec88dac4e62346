/*
 * Saves and restores window bounds, grid splitter star sizes and list column widths in one Config
 * section. Each value's key is the entry's name plus a suffix, such as "Main1Width" for column 1
 * of the grid "Main". Callers fill the three lists with default entries, then call ReadConfig to
 * override them from Config. The Init methods push the stored values onto live UI, and the Update
 * methods copy live values back. WriteConfig refreshes the "Main" window bounds and then saves
 * everything.
 */
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace com.garvilin.Common.UI {
    public class WindowSizeManager {
        public List<WindowInformation> Windows { get; set; }
        public List<SplitterInformation> Splitters { get; set; }
        public List<ColumnInformation> Columns { get; set; }
        public WindowSizeManager(Config config,string section) {
            _config = config;
            _section = section;
            Windows = new List<WindowInformation>();
            Splitters = new List<SplitterInformation>();
            Columns = new List<ColumnInformation>();
        }

        public void ReadConfig() {
            foreach (var wi in Windows) {
                // The current PosAndSize values are the defaults, so keys missing from Config keep
                // the preset values.
                int x = _config.GetInt(_section, wi.WindowName + "X", (int)wi.PosAndSize.Left);
                int y = _config.GetInt(_section, wi.WindowName + "Y", (int)wi.PosAndSize.Top);
                int w = _config.GetInt(_section, wi.WindowName + "Width", (int)wi.PosAndSize.Width);
                int h = _config.GetInt(_section, wi.WindowName + "Height", (int)wi.PosAndSize.Height);

                // The values read are applied only when a platform window service is registered.
                if (DependencyService.Get<DI.IWindowOperation>() != null) {
                    var screen = DependencyService.Get<DI.IWindowOperation>().GetScreeenRect();
                    // These are compared against a single screen rectangle, so they end up as its
                    // left, top, right and bottom edges.
                    double min_x = 1000000;
                    double min_y = 1000000;
                    double max_w = 0;
                    double max_h = 0;
                    if (screen.Left < min_x) {
                        min_x = screen.Left;
                    }
                    if (screen.Top < min_y) {
                        min_y = screen.Top;
                    }
                    if (max_w < screen.Left + screen.Width) {
                        max_w = screen.Left + screen.Width;
                    }
                    if (max_h < screen.Top + screen.Height) {
                        max_h = screen.Top + screen.Height;
                    }
                    // The window is moved onto the screen. Example: a 1920-wide screen with x 1800
                    // and w 400 gives an overflow of 280, so x becomes 1520. The shift happens
                    // after the left clamp, so a window wider than the screen can end up left of
                    // it.
                    if (x < min_x) {
                        x = (int)min_x;
                    }
                    if (y < min_y) {
                        y = (int)min_y;
                    }
                    // Negative stored sizes fall back to the preset size.
                    if (w < 0) {
                        w = (int)wi.PosAndSize.Width;
                    }
                    if (h < 0) {
                        h = (int)wi.PosAndSize.Height;
                    }
                    if (max_w < x + w) {
                        x -= (int)(x + w - max_w);
                    }
                    if (max_h < y + h) {
                        y -= (int)(y + h - max_h);
                    }

                    // The rectangle is built from edges: x, y, x + w and y + h.
                    wi.PosAndSize = new Primitive.Rect(x, y, x + w, y + h) ;
                }
            }
            foreach (var si in Splitters) {
                for (int i = 0; i < si.Widths.Count(); i++) {
                    // A null entry marks a track that was not star-sized. It is not read from
                    // Config and stays null.
                    if (si.Widths[i] != null) {
                        si.Widths[i] = _config.GetDouble(_section, si.GridName + i.ToString() + "Width", (double)si.Widths[i]);
                    }
                    else {
                        si.Widths[i] = null;
                    }
                }
                for (int i = 0; i < si.Heights.Count(); i++) {
                    if (si.Heights[i] != null) {
                        si.Heights[i] = _config.GetDouble(_section, si.GridName + i.ToString() + "Height", (double)si.Heights[i]);
                    }
                    else {
                        si.Heights[i] = null;
                    }
                }
            }
            foreach (var ci in Columns) {
                for (int i = 0; i < ci.ColumnInfo.Count(); i++) {
                    // Column widths are stored as ints, so any fractional part is dropped.
                    ci.ColumnInfo[i].Width = _config.GetInt(_section, ci.SmartListViewName + i.ToString() + "Width", (int)ci.ColumnInfo[i].Width);
                }
            }
        }

        public void WriteConfig() {
            // Pulls the live "Main" window bounds first, so the saved values match the current
            // window.
            WindowUpdate(null);
            foreach (var wi in Windows) {
                _config.SetInt(_section, wi.WindowName + "X", (int)wi.PosAndSize.Left);
                _config.SetInt(_section, wi.WindowName + "Y", (int)wi.PosAndSize.Top);
                _config.SetInt(_section, wi.WindowName + "Width", (int)wi.PosAndSize.Width);
                _config.SetInt(_section, wi.WindowName + "Height", (int)wi.PosAndSize.Height);
            }
            foreach (var si in Splitters) {
                for (int i = 0; i < si.Widths.Count(); i++) {
                    // Null entries are skipped, which leaves any earlier value for that key in
                    // Config unchanged.
                    if (si.Widths[i] != null) {
                        _config.SetDouble(_section, si.GridName + i.ToString() + "Width", (double)si.Widths[i]);
                    }
                }
                for (int i = 0; i < si.Heights.Count(); i++) {
                    if (si.Heights[i] != null) {
                        _config.SetDouble(_section, si.GridName + i.ToString() + "Height", (double)si.Heights[i]);
                    }
                }
            }
            foreach (var ci in Columns) {
                for (int i = 0; i < ci.ColumnInfo.Count(); i++) {
                    _config.SetInt(_section, ci.SmartListViewName + i.ToString() + "Width", (int)ci.ColumnInfo[i].Width);
                }
            }
        }

        public void WindowInit(Page w) {
            if (DependencyService.Get<DI.IWindowOperation>() != null) {
                // Only the entry named "Main" is pushed to the platform window.
                var win = Windows.Where(x => x.WindowName == "Main");
                if (win.Count() != 0) {
                    DependencyService.Get<DI.IWindowOperation>().SetWindowRect(
                        new Primitive.Rect(win.First().PosAndSize.Left,
                                           win.First().PosAndSize.Top,
                                           win.First().PosAndSize.Left + win.First().PosAndSize.Width,
                                           win.First().PosAndSize.Top + win.First().PosAndSize.Height ));
                }
            }
        }

        public void WindowUpdate(Page w) {
            if (DependencyService.Get<DI.IWindowOperation>() != null) {
                var rect = DependencyService.Get<DI.IWindowOperation>().GetWindowRect();
                var win = Windows.Where(x => x.WindowName == "Main");
                // The stored bounds are left unchanged when the platform returns no rectangle or
                // no "Main" entry exists.
                if (rect != null && win.Count() != 0) {
                    win.First().PosAndSize=new Primitive.Rect(rect.Left, rect.Top, rect.Left + rect.Width, rect.Top + rect.Height);
                }
            }
        }

        public void SplitterInit(Grid s, string name) {
            if (s == null || name =="") {
                return;
            }
            // The grid must contain a GridSplitter child, because First throws otherwise. When the
            // splitter is hidden, the stored sizes are not applied.
            if (!s.Children.First(x => x is GridSplitter).IsVisible) {
                return;
            }
            // FirstOrDefault returns null when no entry matches, so a missing name is skipped.
            var match = Splitters.FirstOrDefault(x => x.GridName == name);
            if (match != null) {
                // Stored values become star units. Each list must not have more entries than the
                // grid has column or row definitions.
                for (int i = 0; i < match.Widths.Count(); i++) {
                    if (match.Widths[i] != null) {
                        s.ColumnDefinitions[i].Width = new GridLength((double)match.Widths[i], GridUnitType.Star);
                    }
                }
                for (int i = 0; i < match.Heights.Count(); i++) {
                    if (match.Heights[i] != null) {
                        s.RowDefinitions[i].Height = new GridLength((double)match.Heights[i], GridUnitType.Star);
                    }
                }
            }
        }

        public void SplitterUpdate(Grid s, string name) {
            if( Splitters.Count == 0) {
                return;
            }
            var match = Splitters.FirstOrDefault(x => x.GridName == name);
            if (match != null) {
                for (int i = 0; i < match.Widths.Count(); i++) {
                    // Only existing entries are updated, because the list length never changes.
                    // Star tracks store their value, and any other track stores null, which later
                    // reads and writes skip.
                    if (s.ColumnDefinitions[i].Width.IsStar) {
                        match.Widths[i] = s.ColumnDefinitions[i].Width.Value;
                    }
                    else {
                        match.Widths[i] = null;
                    }
                }
                for (int i = 0; i < match.Heights.Count(); i++) {
                    if (s.RowDefinitions[i].Height.IsStar) {
                        match.Heights[i] = s.RowDefinitions[i].Height.Value;
                    }
                    else {
                        match.Heights[i] = null;
                    }
                }
            }
        }

        public void ColumnInit(SmartListView v, System.Collections.ObjectModel.ObservableCollection<SmartListView.ColumnInfo> infos) {
            var match = Columns.FirstOrDefault(x => x.SmartListViewName == v.Name);
            if (match != null) {
                for (int i = 0; i < match.ColumnInfo.Count(); i++) {
                    // Only positive stored widths are copied, and only for indices that exist in
                    // infos.
                    if (match.ColumnInfo[i].Width > 0 && i < infos.Count()) {
                        infos[i].Width = (int)match.ColumnInfo[i].Width;
                    }
                }
            }
        }

        public void ColumnUpdate(SmartListView v) {
        }

        /// <summary>
        /// One window's name and its bounds.
        /// </summary>
        public class WindowInformation {
            public string WindowName { get; set; }
            public Primitive.Rect PosAndSize { get; set; }
        }

        /// <summary>
        /// Star sizes for each column and row of a named grid. A null entry means the track is not
        /// star-sized.
        /// </summary>
        public class SplitterInformation {
            public string GridName { get; set; }
            public List<double?> Widths { get; set; }
            public List<double?> Heights { get; set; }
            public SplitterInformation() {
                Widths = new List<double?>();
                Heights = new List<double?>();
            }
        }

        public class Column {
            public double Width { get; set; }
        }

        /// <summary>
        /// Stored column widths for the list view with this name.
        /// </summary>
        public class ColumnInformation {
            public string SmartListViewName { get; set; }
            public List<Column> ColumnInfo { get; set; }
        }

        /// <summary>
        /// The Config store and the section name shared by every read and write.
        /// </summary>
        private Config _config;
        private string _section;
    }
}
