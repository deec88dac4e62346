/*
 * Reads and sets the main window's position and size and flashes its window. It converts between
 * WPF window properties and the shared Rect type, whose constructor is given left, top, right and
 * bottom values.
 */
using com.garvilin.Common.DI;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using com.garvilin.Common.Primitive;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class WindowOperation : com.garvilin.Common.DI.IWindowOperation
    {
        [DllImport("user32.dll")]
        private static extern bool FlashWindow(IntPtr hwnd, bool bInvert);
        public com.garvilin.Common.Primitive.Rect GetScreeenRect()
        {
            // Spans the virtual screen, meaning all monitors together; its left or top can be
            // negative when a monitor lies left of or above the primary one.
            return new com.garvilin.Common.Primitive.Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight);
        }

        public com.garvilin.Common.Primitive.Rect GetWindowRect()
        {
            var window = Application.Current.MainWindow;
            return new com.garvilin.Common.Primitive.Rect(window.Left, window.Top, window.Left + window.Width, window.Top + window.Height);
        }

        public void SetWindowRect(com.garvilin.Common.Primitive.Rect rect)
        {
            var window = Application.Current.MainWindow;
            // Width and Height are taken from the Rect as given, and position is set before size.
            window.Left = rect.Left;
            window.Top = rect.Top;
            window.Width = rect.Width;
            window.Height = rect.Height;
        }

        public void Flash()
        {
            var window = Application.Current.MainWindow;
            // Flashing happens only while the window lacks focus.
            if ( window.IsFocused ==false)
            {
                // FlashWindow takes a native handle, so the WPF window is mapped to its Win32
                // handle through its HwndSource.
                var handle = (PresentationSource.FromVisual(window) as System.Windows.Interop.HwndSource).Handle;
                FlashWindow(handle, false);
            }
        }
    }
}
