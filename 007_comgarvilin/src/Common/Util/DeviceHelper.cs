/*
 * Reports the device form factor from Xamarin.Forms' Device.Idiom, plus a fixed platform name.
 * IsMobile is true for phones and tablets and IsPhone only for phones, so desktop and other idioms
 * count as neither.
 */
using Xamarin.Forms;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// 端末情報
    /// </summary>
    public class DeviceHelper
    {
        /// <summary>
        /// モバイルタイプか
        /// </summary>
        /// <returns>結果</returns>
        public static bool IsMobile()
        {
            if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Tablet)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// フォンタイプか
        /// </summary>
        /// <returns>結果</returns>
        public static bool IsPhone()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// プラットフォーム名
        /// </summary>
        public static string PlatformName
        {
            get
            {
                // The name is always the constant "Windows", whatever Device reports.
                return "Windows";
            }
        }
    }
}
