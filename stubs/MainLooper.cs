// Stand-in for Android's main (UI) thread and its Looper: one dedicated thread working through a
// queue, with its own SynchronizationContext so that awaits started there come back there.
// Android.App.Application.SynchronizationContext, the Forms platform services, Bluetooth scan
// results, location updates and the Phone's touch methods all run their work here. An exception
// that escapes a work item ends the process, as it ends the app on a phone.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Stubs
{
    public static class MainLooper
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly Thread Thread;

        static MainLooper()
        {
            SynchronizationContext = new LooperSynchronizationContext();
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static SynchronizationContext SynchronizationContext { get; }

        public static bool IsMainThread
        {
            get { return System.Threading.Thread.CurrentThread == Thread; }
        }

        public static void Post(Action action)
        {
            Queue.Add(action);
        }

        // Runs the action on the main thread and waits for it; its exception is thrown here.
        public static void Send(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static T Send<T>(Func<T> function)
        {
            T result = default(T);
            Send(() => { result = function(); });
            return result;
        }

        private static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            foreach (Action action in Queue.GetConsumingEnumerable())
            {
                action();
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLooper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                MainLooper.Send(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
