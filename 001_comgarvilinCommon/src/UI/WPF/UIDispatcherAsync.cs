/*
 * Runs a function on the WPF UI thread and returns its result synchronously, calling it directly
 * when already on that thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace com.garvilin.Common.UI.WPF {
	/// <summary>
	/// UIスレッドで処理を行うための補助クラス（値あり）
	/// </summary>
	/// <typeparam name="T"></typeparam>
    public class UIDispatcherAsync<T> where T : class {
		/// <summary>
		/// UI スレッドで実行するメソッドを登録します。
		/// </summary>
		/// <param name="action">登録するメソッド</param>
		/// <returns></returns>
        public static T UIDispatchAsync(Func<T> action) {
            if (Application.Current != null) {
                var dispatcher = Application.Current.Dispatcher;
                if (dispatcher.CheckAccess()) {
                    return action();
                }
                else {
                    try {
                        // Invoke waits for the function to run on the UI thread and returns its
                        // value.
                        return dispatcher.Invoke(action);
                    }
                    catch (TaskCanceledException) { }
                }
            }
            // Null is returned when there is no Application or the call was canceled; the class
            // constraint on T allows this.
            return null;
        }
    }
}
