/*
 * Holds the fixed list of target platforms: the static constructor fills the shared
 * `ObservableCollection` with five named `Platform` entries before `PlatformFactory` is first
 * used, and every caller reads that one collection.
 */
using com.garvilin.Common.App;
using System.Collections.ObjectModel;

namespace com.garvilin.WeatherTyping.model.Platform
{
    /// <summary>
    /// プラットフォーム　クラス
    /// </summary>
    public class Platform
    {
        public string Name { get; set; }

    }

    /// <summary>
    /// プラットフォーム　ファクトリクラス
    /// </summary>
    public class PlatformFactory
    {
        public static ObservableCollection<Platform> Platforms { get; set; } = new ObservableCollection<Platform>();

        static PlatformFactory()
        {
            Platforms.Add(new Platform() { Name = "Windows" });
            Platforms.Add(new Platform() { Name = "iPhone" });
            Platforms.Add(new Platform() { Name = "iPad" });
            Platforms.Add(new Platform() { Name = "Android" });
            Platforms.Add(new Platform() { Name = "Android Tablet" });
        }
    }
}
