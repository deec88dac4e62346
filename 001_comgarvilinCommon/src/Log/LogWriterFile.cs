/*
 * Appends timestamped log lines to a text file whose path is given directly or taken from an
 * IO.File's PathName. Out filters by level through IsOut, then writes one UTF-16 line under a lock
 * on the writer; write errors are swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace com.garvilin.Common.Log {
	/// <summary>
	/// ログファイル出力クラス
	/// </summary>
    public class LogWriterFile : LogWriter {
		/// <summary>
		/// ログを書き込むファイル
		/// </summary>
        private string _filename;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filename">ファイル名</param>
        public LogWriterFile(string filename) {
            this._filename = filename;
        }

        public LogWriterFile(IO.File file) : this(file.PathName) {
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
            if ( _filename == "" ) {
                // This throw sits outside the try, so an empty path reaches the caller instead of
                // being swallowed.
                throw new Exception("The output of a log file failed. Make sure the application is installed correctly.");
            }
            try {
                lock (this) {
                    var d = DateTime.Now;
                    // The file is opened in append mode and closed again for each message, so no
                    // handle stays open between calls.
                    var fi = new StreamWriter(_filename, true, Encoding.GetEncoding("UTF-16"));
                    // Each date part is zero-padded, so month 3 prints as 03, giving a 14-digit
                    // stamp before the process id and managed thread id.
                    var m = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}[{6}][{7}] {8}",
                        d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second,
                        Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId, message);
                    fi.WriteLine(m);
                    fi.Close();
                }
            }
            catch (Exception) { } // システムログ等で出力できないとデッドロックになるためログを握りつぶす
        }
    }
}
