// Stand-in for Android's main looper: the one UI queue that the phone pumps from its own thread
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class UiThread
    {
        static readonly object gate = new object();
        static readonly Queue<(int from, Action action, bool periodic)> queue = new Queue<(int, Action, bool)>();
        static Thread thread;

        public static bool IsUiThread => Thread.CurrentThread == thread;

        // Which start of the app a piece of work comes from: it flows with the work (await, Task.Run, timers), so what an
        // app started before the current one posts is dropped, as when Android ends the old process.
        static readonly AsyncLocal<int> origin = new AsyncLocal<int>();
        public static int Generation { get; private set; }
        public static long RepeatedTicks { get; private set; }
        public static int Origin => origin.Value;

        public static void NewGeneration()
        {
            lock (gate)
                origin.Value = ++Generation;
        }

        // Makes the calling thread the UI thread; await continuations there come back through the queue
        public static void Attach()
        {
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
        }

        internal static bool IsAttached => thread != null;

        public static void Post(Action action)
        {
            int from = origin.Value;
            lock (gate)
            {
                queue.Enqueue((from, action, false));
                Monitor.PulseAll(gate);
            }
        }

        // periodic: a repeated tick of a running timer, which is not counted as work by RunPending
        public static void PostDelayed(TimeSpan delay, Action action, bool periodic = false)
        {
            if (delay < TimeSpan.Zero)
                delay = TimeSpan.Zero;
            Timer timer = null;
            int from = origin.Value;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                lock (gate)
                {
                    queue.Enqueue((from, action, periodic));
                    Monitor.PulseAll(gate);
                }
            });
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        // Runs what is queued now (not what these actions post, nor what an earlier start of the app posted); returns how many ran, repeated timer ticks left out
        public static int RunPending()
        {
            int count, ran = 0;
            lock (gate)
                count = queue.Count;
            for (var i = 0; i < count; i++)
            {
                (int from, Action action, bool periodic) item;
                lock (gate)
                    item = queue.Dequeue();
                if (item.from != 0 && item.from != Generation)
                    continue;
                item.action();
                if (!item.periodic)
                    ran++;
                else
                    RepeatedTicks++;
            }
            return ran;
        }

        class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    UiThread.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        done.Set();
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
