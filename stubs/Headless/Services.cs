// Stand-ins for the devices and host services the game asks Xamarin's DependencyService for
// (the WPF host's are in 007/src/WeatherTyping/WPF/DI), for a start with no window: keys go to
// the native stand-in's key queue, the screen is the size the headless platform gives, a file is
// picked from those handed in beforehand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using com.garvilin.Common;
using com.garvilin.Common.DI;
using com.garvilin.Common.Primitive;

namespace Headless
{
    public class Keyboard : IKeyboard
    {
        [DllImport("CommonNative.dll")]
        private static extern void pushKey(int vk, int pressed);

        private List<CommonNative.KeyData> _keys = new List<CommonNative.KeyData>();

        /// <summary>
        /// A key handed to the game is also queued where the game reads keys from (getKeyboard).
        /// </summary>
        public void AddKeys(CommonNative.KeyData key)
        {
            lock (this)
            {
                _keys.Add(key);
            }
            pushKey((int)key.VirtualKey, key.Pressed ? 1 : 0);
        }

        public IEnumerable<CommonNative.KeyData> GetKeys()
        {
            lock (this)
            {
                var keys = _keys;
                _keys = new List<CommonNative.KeyData>();
                return keys;
            }
        }

        public KeyboardMode KeyboardMode { get; set; }

        public bool IsShowKeyboard
        {
            get { return KeyboardMode == KeyboardMode.IME; }
            set { }
        }

        public void ClearComposite()
        {
        }

        public void Backspace()
        {
        }

        public void OnFocus(bool isFocus)
        {
        }

        /// <summary>
        /// The terminal the keys are typed on.
        /// </summary>
        public bool IsExistPhysical => true;

        public void StartMonitor()
        {
        }

        public void EndMonitor()
        {
        }
    }

    public class Mouse : IMouse
    {
        public bool IsShowMouse { get; set; } = true;
    }

    public class Language : ILanguage
    {
        public string GetLanguage()
        {
            return CultureInfo.CurrentUICulture.Name.StartsWith("ja") ? "ja-JP" : "en-US";
        }

        public void Changed()
        {
        }
    }

    /// <summary>
    /// The file version of the program that started the game.
    /// </summary>
    public class AppVersion : IAppVersion
    {
        public Version GetVersion()
        {
            var version = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyFileVersionAttribute>();
            return version != null && Version.TryParse(version.Version, out Version v) ? v : new Version(0, 0);
        }
    }

    /// <summary>
    /// The window is a rectangle kept here, on a screen of the headless platform's size.
    /// </summary>
    public class WindowOperation : IWindowOperation
    {
        private Rect _window = new Rect(0, 0, 1280, 800);

        public Rect GetScreeenRect()
        {
            var size = Xamarin.Forms.Device.Info.ScaledScreenSize;
            return new Rect(0, 0, size.Width, size.Height);
        }

        public Rect GetWindowRect()
        {
            return _window;
        }

        public void SetWindowRect(Rect rect)
        {
            _window = rect;
        }

        public void Flash()
        {
        }
    }

    /// <summary>
    /// Picks the files handed in with Hand, in order; with none, the pick is cancelled.
    /// </summary>
    public class FilePicker : IFilePicker
    {
        private static readonly Queue<string> _files = new Queue<string>();

        public static void Hand(string path)
        {
            lock (_files)
            {
                _files.Enqueue(path);
            }
        }

        public Task<(string name, string fileName)[]> PickFile(bool save, string title, string directory, string filter, List<string> mimeType, List<string> ext, string button, bool multi = false)
        {
            lock (_files)
            {
                if (_files.Count == 0)
                {
                    return Task.FromResult<(string, string)[]>(null);
                }
                var picked = multi ? _files.ToArray() : new[] { _files.Peek() };
                if (multi) _files.Clear(); else _files.Dequeue();
                return Task.FromResult(picked.Select(x => (x, x)).ToArray());
            }
        }
    }
}
