/*
 * Runs an action synchronously on the WPF application's UI thread from any thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace com.garvilin.Common.UI.WPF
{
	/// <summary>
	/// UIスレッドで処理を行うための補助クラス
	/// </summary>
    public class UIDispatcher
    {
		/// <summary>
		/// UI スレッドで実行するメソッドを登録します。
		/// </summary>
		/// <param name="action"></param>
        public static void UIDispatch(Action action)
        {
            // Without a current Application the action is silently not run.
            if (Application.Current != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                // On the UI thread the action runs directly; otherwise Invoke blocks until it
                // finishes, and a canceled operation is ignored.
                if (dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    try
                    {
                        dispatcher.Invoke(action);
                    }
                    catch (TaskCanceledException) { }
                }
            }
        }
    }
}
