/*
 * Shares one background image for all pages, read from back.png in the common_wt image folder
 * under the write path when the class is first used.
 */
using System.IO;
using System.Windows.Media.Imaging;

using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.view
{
    public class PageBase : System.Windows.Controls.Page
    {
        static BitmapSource _background = new BitmapImage( new System.Uri( Path.Combine( PathManager.GetWritePath(), ResourceManager.Instance.GetString( CommonWT.ResourceModule, "FolderImage" ), "back.png" ) ) );
        public BitmapSource PageBack { get { return _background; } }
    }
}
