// Stand-in for a real Xamarin.Forms platform on a machine with none: the UI thread of the
// headless platform. One dedicated thread runs, in order, every action queued for the main thread;
// it is also that thread's SynchronizationContext, so code that awaits on it comes back to it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Headless
{
    internal sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly object _lock = new object();
        private int _pending;

        public Thread Thread { get; }

        /// <summary>
        /// Raised on the main thread with what a queued action threw; without a handler it is
        /// written to standard error.
        /// </summary>
        public event Action<Exception> UnhandledException;

        public MainThread()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "Headless main thread" };
            Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    if (UnhandledException != null)
                    {
                        UnhandledException(ex);
                    }
                    else
                    {
                        Console.Error.WriteLine("Headless main thread: " + ex);
                    }
                }
                finally
                {
                    lock (_lock)
                    {
                        if (--_pending == 0)
                        {
                            Monitor.PulseAll(_lock);
                        }
                    }
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _pending++;
            }
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void Post(Action action)
        {
            Post(_ => action(), null);
        }

        /// <summary>
        /// Runs the function on the main thread and waits for it; what it throws is thrown here.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
            {
                return func();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Waits until nothing is queued or running on the main thread. Work that is still waiting
        /// on a timer or I/O is not queued yet. False if the timeout passes first.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            if (IsCurrent)
            {
                throw new InvalidOperationException("WaitIdle on the main thread would wait for itself.");
            }
            var end = DateTime.UtcNow + timeout;
            lock (_lock)
            {
                while (_pending != 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_lock, left))
                    {
                        return _pending == 0;
                    }
                }
            }
            return true;
        }
    }
}
