/*
 * A `TextBox` that pushes its `Text` to the binding source on every change, plus a helper that
 * gives Win32 keyboard focus to the native window hosting a popup's content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace com.garvilin.Common.UI
{
    // 日本語入力時にPopupと競合する可能性あり
    public class IMETextBox : TextBox
    {

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        public static void InitInPopup(Visual popupChild)
        {
            SetFocus(((HwndSource)PresentationSource.FromVisual(popupChild)).Handle);
        }


        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // なぜか更新されていない
            // Bindingが機能していない？
            this.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            base.OnTextChanged(e);
        }
    }
}
