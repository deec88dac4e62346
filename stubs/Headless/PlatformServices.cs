// Stand-in for a real Xamarin.Forms platform on a machine with none: the services Xamarin.Forms
// asks its platform for (main thread, timers, animation ticker, sizes, hashes, web and file
// access), the device description and the system resources, all without a screen. The WPF
// stand-in (stubs/XamarinFormsPlatformWPF) builds them too, with its own MainThread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly MainThread _main;
        private readonly Action _quit;

        public PlatformServices(MainThread main, Action quit)
        {
            _main = main;
            _quit = quit;
        }

        public bool IsInvokeRequired => !_main.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        /// <summary>
        /// The headless platform stands in for the WPF host, so pages take their desktop branches.
        /// </summary>
        public string RuntimePlatform => Device.WPF;

        public void BeginInvokeOnMainThread(Action action)
        {
            _main.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker(_main);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small:
                case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Large: return 20;
                case NamedSize.Header:
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await _http.GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage();
        }

        /// <summary>
        /// There is no browser: the address is written to standard output.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("open " + uri);
        }

        /// <summary>
        /// The callback runs on the main thread after each interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            _quit();
        }

        /// <summary>
        /// A view that shows text is as wide as its characters at 0.6 of its font size each and
        /// one line high per line of text; other views have no size of their own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = view.GetType().GetProperty("Text")?.GetValue(view) as string;
            var fontSize = view.GetType().GetProperty("FontSize")?.GetValue(view) as double? ?? 14;
            if (string.IsNullOrEmpty(text))
            {
                return new SizeRequest(new Size(0, 0));
            }
            var lines = text.Split('\n');
            var size = new Size(
                Math.Min(lines.Max(l => l.Length) * fontSize * 0.6, widthConstraint),
                Math.Min(lines.Length * fontSize * 1.2, heightConstraint));
            return new SizeRequest(size);
        }
    }

    /// <summary>
    /// Drives animations: about every 16 ms while animations run, a frame is sent on the main
    /// thread, never more than one waiting at a time.
    /// </summary>
    internal sealed class HeadlessTicker : Ticker
    {
        private readonly MainThread _main;
        private Timer _timer;
        private int _queued;

        public HeadlessTicker(MainThread main)
        {
            _main = main;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _queued, 1) == 0)
                {
                    _main.Post(() =>
                    {
                        _queued = 0;
                        SendSignals(-1);
                    });
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// A screen of 1280 by 800 at scale 1.
    /// </summary>
    internal sealed class DeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public DeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(1280, 800);

        public override Size ScaledScreenSize => PixelScreenSize;

        public override double ScalingFactor => 1;
    }

    /// <summary>
    /// The platform adds no resources of its own.
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// The application's store: a folder in the temporary folder, named after the program.
    /// </summary>
    internal sealed class IsolatedStorage : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "Headless-" + Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName ?? "app"));

        private static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            Directory.CreateDirectory(Root);
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Root);
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }
}
