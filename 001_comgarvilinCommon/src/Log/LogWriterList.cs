/*
 * Shows log lines in a WPF ListBox by binding it to an observable list of strings. Out filters by
 * level and formats the line with a timestamp, process id and thread id on the calling thread. It
 * then hands the append, and a scroll to the newest line, to the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using com.garvilin.Common.UI;

namespace com.garvilin.Common.Log {
	/// <summary>
	/// ログリスト出力クラス
	/// </summary>
    public class LogWriterList : LogWriter {
		/// <summary>
		/// ログリスト
		/// </summary>
        private ObservableCollection<string> Logs { get; set; } = new ObservableCollection<string>();

		/// <summary>
		/// ログリストビュー
		/// </summary>
        private ListBox _listBox;

		/// <summary>
		/// ログリストビューの垂直スクロールビューアー
		/// </summary>
		private ScrollViewer _scrollViewer;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="listBox">ログリストビュー</param>
        public LogWriterList(ListBox listBox) {
            // コンストラクタで受け取ったリストビューにソースをバインド
            this._listBox = listBox;
            // Binding to an ObservableCollection makes every Add appear in the list box without
            // further calls.
            this._listBox.ItemsSource = this.Logs;
        }
        
		/// <summary>
		/// 指定したログレベルでメッセージを出力
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="level">ログレベル</param>
        public override void Out(string message, LogLevel level) {
            // 出力判定
            if (this.IsOut(level) == false) return;

            // 出力
            if ( Logs == null ) {
                throw new Exception("The output of a log file failed. Make sure the application is installed correctly.");
            }
            // The time is taken before dispatching, so it marks when Out was called, not when the
            // UI thread runs.
            var d = System.DateTime.Now;
            var m = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}[{6}][{7}] {8}",
                d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second,
                Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId, message);

			// UIスレッドで処理
            UIDispatcher.UIDispatch(() => {
                lock (this) {
                    try {
                        this.Logs.Add(m);
						// The scroll viewer is found on the first added line by taking the list
						// box's first visual child as a Border and that Border's first child as
						// the ScrollViewer. If this fails, the catch discards the error, the field
						// stays null and the lookup is tried again on the next line.
						if ( this._scrollViewer == null ) {
							var b = (Border)VisualTreeHelper.GetChild(this._listBox, 0);
							this._scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(b, 0);
						}
						this._scrollViewer.ScrollToBottom();
                    } catch (Exception ) {}
                }
            });
        }
    }
}
