/*
 * A WPF popup that a caller can await. `Show` opens it next to a target element and waits on a
 * background task until `Close` signals the reset event, then closes it and returns the code given
 * to `Close`. Once open, its native window is moved out of the topmost band so it does not float
 * above other applications. Closing the popup any other way calls `Close(0)`, which releases a
 * pending `Show`.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Popupにいくつか機能を追加したもの
    /// ・Topmostの問題を軽減
    /// </summary>
    public class CustomPopup : System.Windows.Controls.Primitives.Popup
    {
        const int HWND_NOTOPMOST = -1;    // not top most
        const int SWP_NOSIZE = 1;
        const int SWP_NOMOVE = 2;
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern int SetWindowPos(
          IntPtr hwnd,              // ウィンドウ識別子
          int hwndInsertAfter,      // Z オーダーの識別子
          int x,                    // 水平位置
          int y,                    // 垂直位置
          int cx,                   // サイズ（幅）
          int cy,                   // サイズ（高さ）
          int wFlags                // オプション
        );

        protected bool _opening = false;
        protected ManualResetEvent _closing = new ManualResetEvent(false);
        protected int _result;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // HWND_NOTOPMOST with SWP_NOMOVE | SWP_NOSIZE changes only the Z order and leaves the
            // position and size as they are.
            SetWindowPos(
              ((HwndSource)PresentationSource.FromVisual(this.Child)).Handle,
              HWND_NOTOPMOST,
              0,
              0,
              0,
              0,
              SWP_NOMOVE | SWP_NOSIZE);
        }

        public void SetFocus()
        {
            HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this.Child);
            if (hwndSource != null)
            {
                SetFocus(hwndSource.Handle);
            }
        }

        public delegate void LoadCallback();
        public virtual async System.Threading.Tasks.Task<int> Show(UIElement owner, PlacementMode placement, LoadCallback OnLoad = null)
        {
            // A second `Show` while one is still pending returns 0 at once and does not open the
            // popup.
            if (_opening) return 0;

            _opening = true;
            // The event is reset before opening, so a `Set` left over from an earlier `Close`
            // cannot end this wait immediately.
            _closing.Reset();
            PlacementTarget = owner;
            Placement = (System.Windows.Controls.Primitives.PlacementMode)placement;
            IsOpen = true;
            if (OnLoad != null)
                OnLoad();
            // The blocking wait runs on a pool thread, so the UI thread stays free. When `Show` is
            // called on the UI thread, the code after the await resumes there.
            await System.Threading.Tasks.Task.Factory.StartNew(() => _closing.WaitOne());
            // The result must be read before `IsOpen` is set to false, because closing raises
            // `OnClosed`, which calls `Close(0)` and overwrites `_result`.
            int result = _result;
            IsOpen = false;
            _opening = false;

            return result;
        }

        public void Close(int result)
        {
            _result = result;
            _closing.Set();
        }

        /// <summary>
        /// This has the signature of a `Thumb`'s DragDelta handler. It adds the drag change to the
        /// offsets so the popup follows the pointer.
        /// </summary>
        public void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.HorizontalOffset += e.HorizontalChange;
            this.VerticalOffset += e.VerticalChange;
        }
        protected override void OnClosed(EventArgs e)
        {
            Close(0);
            base.OnClosed(e);
        }
    }
}
