using com.garvilin.Common.Log;

namespace Tests
{
    /// <summary>
    /// What a program does at its start before anything else: the libraries' resources and a log.
    /// </summary>
    public static class TestSetup
    {
        private static bool _done;

        public static void Init()
        {
            lock (typeof(TestSetup))
            {
                if (_done) return;
                _done = true;
                com.garvilin.Common.Common.Init();
                com.garvilin.CommonWT.CommonWT.Init();
                LogWriter.Instance = new LogWriterFile(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Tests.log"));
                LogWriter.Instance.Level = LogWriter.LogLevel.Debug;
            }
        }
    }
}
