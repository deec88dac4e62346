/*
 * Shows or hides the mouse pointer over the application's main window by switching that window's
 * cursor between the arrow and none whenever IsShowMouse is set.
 */
using com.garvilin.Common.DI;
using System.Windows.Input;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class Mouse : com.garvilin.Common.DI.IMouse
    {
        private bool _isShowMouse = true;
        public bool IsShowMouse
        {
            get { return _isShowMouse; }
            set
            { 
                // The value is stored before the cursor is changed, and only the main window's
                // cursor is affected.
                _isShowMouse = value;
                if (_isShowMouse == true)
                {
                    System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;

                }else if ( _isShowMouse == false)
                {
                    System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.None;
                }
            }
        }
    }
}
