using System.IO;
using System.Linq;
using System.Reflection;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin;
using Xamarin.Forms;

namespace Tests.WT
{
    /// <summary>
    /// What the game's host and start do before the typing layer is used: the plugin loader as a
    /// dependency service, the input-method folder filled as ResourceExtractor fills it, and the
    /// factories.
    /// </summary>
    public static class WTSetup
    {
        private static bool _done;

        public static void Init()
        {
            lock (typeof(WTSetup))
            {
                if (_done) return;
                _done = true;
                TestSetup.Init();
                // As the game's start does before its model is used.
                CommonNative.Instance = CommonNative.Instance ?? new CommonNative();
                CommonNative.Instance.Initialize();
                Headless.HeadlessForms.Init();
                DependencyService.Register<IPluginLoader, Headless.PluginLoader>();
                string folder = ResourceManager.Instance.GetString("FolderInputMethod");
                string dir = Path.Combine(PathManager.GetWritePath(), folder);
                Directory.CreateDirectory(dir);
                Assembly assembly = typeof(com.garvilin.CommonWT.CommonWT).Assembly;
                string prefix = "com.garvilin.CommonWT.resource." + folder + ".";
                foreach (string name in assembly.GetManifestResourceNames().Where(x => x.StartsWith(prefix)))
                {
                    using (Stream from = assembly.GetManifestResourceStream(name))
                    using (Stream to = System.IO.File.Create(Path.Combine(dir, name.Substring(prefix.Length))))
                    {
                        from.CopyTo(to);
                    }
                }
                System.IO.File.Copy(Path.Combine(PathManager.GetReadFolder().PathName, "WeatherTypingPlugin.dll"), Path.Combine(dir, "WeatherTypingPlugin.dll"), true);
                InputKeyboardFactory.Init().Wait();
                InputMethodFactory.Init().Wait();
            }
        }
    }
}
