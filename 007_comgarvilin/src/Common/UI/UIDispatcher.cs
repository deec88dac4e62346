/*
 * Helpers that run work on the main thread. UIDispatch runs the action inline when it is already
 * on the main thread; otherwise it posts the action and returns without waiting. UIDispatchAsync
 * always posts a task-returning function and exposes that function's result through a
 * TaskCompletionSource.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.garvilin.Common.UI {
    public class UIDispatcher {
        public static void UIDispatch(Action action) {
            if(!Device.IsInvokeRequired) {
                action();
                return;
            }
            try {
                // Posting is fire-and-forget. A TaskCanceledException thrown while posting is
                // swallowed, so the action may never run.
                Device.BeginInvokeOnMainThread(action);
            }catch(TaskCanceledException) {
            }
        }
    }

    public class UIDispatcherAsync<T> {
        static int MainThread = System.Environment.CurrentManagedThreadId;

        /// <summary>
        /// Always queues, even on the UI thread; if action throws, the returned task is
        /// faulted with that exception.
        /// </summary>
        public static Task<T> UIDispatchAsync(Func<Task<T>> action) {
            var tcs = new TaskCompletionSource<T>();
            try {
                // The async lambda is passed as an Action, so exceptions must be caught inside it
                // to reach the returned task.
                Device.BeginInvokeOnMainThread(async () => {
                    try {
                        T rtn = await action();
                        tcs.SetResult(rtn);
                    }catch(Exception ex) {
                        tcs.TrySetException(ex);
                    }
                });
            }catch(TaskCanceledException) {
                // If posting is cancelled, the returned task ends as cancelled.
                tcs.TrySetCanceled();
            }
            return tcs.Task;
        }
    }
}
