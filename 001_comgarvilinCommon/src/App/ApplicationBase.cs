/*
 * Runs a paced frame loop for a subclass. Start calls OnStartApp and, if no loop is running,
 * launches Run on the thread pool; End sets the volatile _end flag, calls OnStopApp and awaits
 * that loop. Each pass of Run waits out an interval of 1000/FPS milliseconds, scaled by FPSRate or
 * replaced once by Sleep, then calls Exec with the whole frames elapsed. A static Stopwatch shared
 * by all instances times the loop and CurrentTime.
 */
namespace com.garvilin.Common.App
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Diagnostics;
    using com.garvilin.Common.Log;

    public abstract class ApplicationBase
    {
        public enum SendTo
        {
            ALL_PLAYERS,
            EXCEPT_LOCAL
        };

        public enum RotateType
        {
            PORTRATE,    // 縦
            LANDSCAPE,   // 横
            NOTSPECIFIED // 未指定
        };

        private static Stopwatch _sw = Stopwatch.StartNew();
        protected abstract Task OnInitApp();
        protected abstract void OnDestroyApp();
        protected abstract void OnStopApp();
        protected abstract void OnStartApp();
        protected abstract void OnCancelApp();
        /// <summary>
        /// frames counts the whole 1000.0/FPS periods since the previous call, so it can be 0 or
        /// more than 1: at FPS 60 the interval is 16 ms but a period is 16.67 ms, so a 16 ms pass
        /// gives 0 and carries 0.96.
        /// </summary>
        protected abstract Task Exec(int frames);

        /// <summary>
        /// Positive values divide the interval (2 doubles the pass rate), negative values multiply
        /// it by their magnitude (-2 halves the rate), and 0 leaves it unchanged.
        /// </summary>
        private int _FPSRate;
        private long _fps = 0;
        private Task _thread;
        private volatile bool _end;
        private int _milliseconds = 0;

        public int FPSRate
        {
            get { return _FPSRate; }
            set { _FPSRate = value; }
        }

        public bool IsEnd()
        {
            return _end;
        }

        /// <summary>
        /// True while the frame loop runs, from Start until the loop has ended.
        /// </summary>
        public bool IsStart()
        {
            return _thread != null;
        }

        public static long CurrentTime
        {
            get
            {
                return _sw.ElapsedMilliseconds;
            }
        }

        public long FPS = 60;

        public ApplicationBase()
        {

        }

        // アプリ初期化
        public async Task InitApp()
        {
            await this.OnInitApp();
        }

        // アプリ終了
        public void DestroyApp()
        {
            this.OnDestroyApp();
        }

        public void Start()
        {
            LogWriter.Instance.Out("Application:Start start", LogWriter.LogLevel.LOG_WARN);
            this.OnStartApp();
            if (_thread == null)
            {
                _end = false;
                _thread = Task.Run(this.Run);
            }
            LogWriter.Instance.Out("Application:Start end", LogWriter.LogLevel.LOG_WARN);
        }

        // 終了受付
        public async Task End()
        {
            LogWriter.Instance.Out("Application:End start", LogWriter.LogLevel.LOG_WARN);
            // Taken before setting _end because Run clears _thread as it exits, possibly before
            // this method reaches the await.
            var thread = _thread;
            // The loop checks this flag once per pass, so the returned task completes after the
            // current frame.
            _end = true;
            this.OnStopApp();
            if (thread != null)
            {
                await thread;
            }
            LogWriter.Instance.Out("Application:End end", LogWriter.LogLevel.LOG_WARN);
        }

        public void Cancel()
        {
            LogWriter.Instance.Out("Application:Cancel start", LogWriter.LogLevel.LOG_WARN);
            this.OnCancelApp();
            LogWriter.Instance.Out("Application:Cancel end", LogWriter.LogLevel.LOG_WARN);
        }

        private async Task Run()
        {
            long last = _sw.ElapsedMilliseconds;
            bool first = true;
            double fpsspan = 32;	//fps表示のテンポ
            // fp is a decaying sum of pass durations over about 32 passes, seeded as if each pass
            // took 1000/FPS ms: 533 at FPS 60.
            int fp = (int)(fpsspan * 1000 / FPS);

            double _time = 0;
            LogWriter.Instance.Out("Application thread start", LogWriter.LogLevel.LOG_WARN);
            while (!_end)
            {
                long now = _sw.ElapsedMilliseconds;
                long suspend = 1000 / FPS;
                lock (this)
                {
                    // A Sleep request replaces the interval for this one pass and is then cleared.
                    if (_milliseconds != 0)
                    {
                        suspend = _milliseconds;
                        _milliseconds = 0;
                    }
                }
                if (FPSRate > 0)
                {
                    suspend /= FPSRate;
                }
                else if (FPSRate < 0)
                {
                    suspend *= -FPSRate;
                }
                // Sleeps only when more than 4 ms remain, waking about 3 ms early; the check below
                // still uses the pre-sleep time, so the loop goes round again and re-reads the
                // clock.
                if (last + suspend > now + 4)
                {
                    Thread.Sleep((int)(last + suspend - now - 3));
                }
                if (now - last >= suspend)
                {
                    // At a steady 16 ms per pass the sum settles near 512, so _fps comes to about
                    // 32000 / 512, truncated to 62.
                    fp = (int)(fp * (1 - 1 / fpsspan));
                    fp += (int)(now - last);
                    if (!first)
                    {
                        _fps = (int)(fpsspan * 1000 / fp);
                    }
                    _time += (now - last) / (1000.0 / FPS);
                    last = now;

                    await Exec((int)_time);
                    _time -= (int)_time;
                    first = false;
                }
            }
            // Cleared by the loop itself, so IsStart stays true until the last Exec finishes, and
            // Start can then launch a new loop.
            _thread = null;
            LogWriter.Instance.Out("Application thread end", LogWriter.LogLevel.LOG_WARN);
        }

        /// <summary>
        /// Sets the next interval in ms, before FPSRate scaling; 0 withdraws a pending request.
        /// </summary>
        public void Sleep(int milliseconds)
        {
            lock (this)
            {
                _milliseconds = milliseconds;
            }
        }

        // fps取得
        public long GetFPS()
        {
            return _fps;
        }
    }
}
