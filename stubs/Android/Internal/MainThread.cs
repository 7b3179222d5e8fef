// Stand-in for Android's main looper: the phone's one UI thread with its message queue. Posted and
// delayed work runs there in order; async continuations started there come back to it (its
// SynchronizationContext), as with Android's main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android
{
    internal static class MainThread
    {
        private sealed class Item
        {
            public Action Action;
            public long Due;
            public long Seq;
            public object Token;
        }

        private sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state), 0, null);
            public override void Send(SendOrPostCallback d, object state) => MainThread.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        private static readonly object _lock = new object();
        private static readonly List<Item> _queue = new List<Item>();
        /// <summary>
        /// The count starts when this class is initialized, not at boot as SystemClock.uptimeMillis
        /// does.
        /// </summary>
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static Thread _thread;
        private static long _seq;
        private static bool _busy;

        public static bool IsCurrent => _thread != null && Thread.CurrentThread == _thread;

        /// <summary>Milliseconds since the phone started (SystemClock.uptimeMillis).</summary>
        public static long UptimeMillis => _clock.ElapsedMilliseconds;

        public static void Post(Action action, long delayMillis, object token)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (_lock)
            {
                EnsureStarted();
                _queue.Add(new Item { Action = action, Due = UptimeMillis + Math.Max(0, delayMillis), Seq = _seq++, Token = token });
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Removes queued work: the given action (and token when given), or all of a token.</summary>
        public static void Remove(Action action, object token)
        {
            lock (_lock)
            {
                _queue.RemoveAll(i => (action == null || i.Action == action) && (token == null || i.Token == token));
            }
        }

        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, 0, null);
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static bool WaitForIdle(TimeSpan timeout)
        {
            var end = UptimeMillis + (long)timeout.TotalMilliseconds;
            lock (_lock)
            {
                EnsureStarted();
                while (_busy || _queue.Exists(i => i.Due <= UptimeMillis))
                {
                    var left = end - UptimeMillis;
                    if (left <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(_lock, (int)Math.Min(left, 50));
                }
                return true;
            }
        }

        private static void EnsureStarted()
        {
            if (_thread != null)
            {
                return;
            }
            // The looper thread is only created on the first Post, Invoke or WaitForIdle call,
            // whereas Android's main thread runs from process start.
            _thread = new Thread(Loop) { Name = "main", IsBackground = true };
            _thread.Start();
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            while (true)
            {
                Item next = null;
                lock (_lock)
                {
                    _busy = false;
                    Monitor.PulseAll(_lock);
                    while (next == null)
                    {
                        long now = UptimeMillis;
                        Item first = null;
                        foreach (var i in _queue)
                        {
                            if (first == null || i.Due < first.Due || (i.Due == first.Due && i.Seq < first.Seq))
                            {
                                first = i;
                            }
                        }
                        if (first != null && first.Due <= now)
                        {
                            _queue.Remove(first);
                            next = first;
                            _busy = true;
                        }
                        else
                        {
                            Monitor.Wait(_lock, first == null ? Timeout.Infinite : (int)Math.Min(first.Due - now, int.MaxValue));
                        }
                    }
                }
                try
                {
                    next.Action();
                }
                catch (Exception e)
                {
                    if (!StubHost.RaiseUnhandled(e))
                    {
                        throw;
                    }
                }
            }
        }
    }
}
