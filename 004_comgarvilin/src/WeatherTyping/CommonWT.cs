/*
 * Registers a resource loader under the module key "common_wt", so lookups for that module read
 * resources embedded in this assembly.
 */
using System.Windows;

using com.garvilin.Common;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping
{
  public class CommonWT
  {
    /// <summary>
    /// WordMakerConfig passes this key to ResourceManager.GetString to look up the config file
    /// name.
    /// </summary>
    public static string ResourceModule = "common_wt";
    public static string ResourceRoot   = "com.garvilin.WeatherTyping.WordMaker.Properties.Resources";

    public static void Init()
    {
      ResourceManager.Instance.AddLoader(
        ResourceModule,
        new ResourceLoaderNET(ResourceRoot, typeof(CommonWT).Assembly));
    }
  }
}
