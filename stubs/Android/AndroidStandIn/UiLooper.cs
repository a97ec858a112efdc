// The stand-in phone's UI thread: one thread that runs posted work in order (delayed work when it
// falls due), with a SynchronizationContext so that `await` continuations of UI code come back to
// it. It also tells when the app has settled (Phone.Wait).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidStandIn
{
    internal sealed class UiLooper
    {
        sealed class Work
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Token;
        }

        sealed class Context : SynchronizationContext
        {
            readonly UiLooper looper;
            // The async void methods under way that started with this context.
            public int PendingOperations;

            public Context(UiLooper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state), 0, null);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Send(() => d(state));
            }

            // An async void method (event handlers, lifecycle overrides) counts as work in progress
            // until it completes, so Wait does not return in the middle of it.
            public override void OperationStarted()
            {
                Interlocked.Increment(ref PendingOperations);
                looper.Touch();
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref PendingOperations);
                looper.Touch();
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        public static UiLooper Instance { get; private set; }

        readonly object gate = new object();
        readonly List<Work> queue = new List<Work>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        long seq;
        long lastActivity;
        bool running;
        // The UI thread's context: a new one for each start of the app, so that the old run's
        // async methods do not count.
        volatile Context context;
        readonly List<Exception> crashes = new List<Exception>();

        UiLooper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static UiLooper Start()
        {
            if (Instance == null)
            {
                Instance = new UiLooper();
            }
            return Instance;
        }

        public bool IsCurrentThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        // Dialogs and the like need a looper: only the UI thread has one.
        public static void CheckLooperThread()
        {
            if (Instance != null && !Instance.IsCurrentThread)
            {
                throw new Java.Lang.RuntimeException("Can't create handler inside thread " + Thread.CurrentThread.ManagedThreadId + " that has not called Looper.prepare()");
            }
        }

        public long Now
        {
            get { return clock.ElapsedMilliseconds; }
        }

        void Touch()
        {
            Interlocked.Exchange(ref lastActivity, Now);
        }

        public void Post(Action action, long delayMillis, object token)
        {
            lock (gate)
            {
                var work = new Work { Due = Now + Math.Max(0, delayMillis), Seq = seq++, Action = action, Token = token };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Due > work.Due)
                {
                    i--;
                }
                queue.Insert(i, work);
                lastActivity = Now;
                Monitor.PulseAll(gate);
            }
        }

        // Drops all pending work, forgets crashes and the async methods under way (the app's
        // process is restarted).
        public void Clear()
        {
            lock (gate)
            {
                queue.Clear();
            }
            lock (crashes)
            {
                crashes.Clear();
            }
            Send(() =>
            {
                context = new Context(this);
                SynchronizationContext.SetSynchronizationContext(context);
            });
        }

        public void RemoveAll(object token)
        {
            lock (gate)
            {
                queue.RemoveAll(w => w.Token == token);
            }
        }

        // Runs action on the UI thread and waits for it; its exception is thrown to the caller.
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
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
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0, null);
                done.Wait();
            }
            if (error != null)
            {
                throw new AppException("The app failed: " + error.Message, error);
            }
        }

        void Loop()
        {
            context = new Context(this);
            SynchronizationContext.SetSynchronizationContext(context);
            while (true)
            {
                Work next;
                lock (gate)
                {
                    while (true)
                    {
                        if (queue.Count > 0 && queue[0].Due <= Now)
                        {
                            next = queue[0];
                            queue.RemoveAt(0);
                            running = true;
                            break;
                        }
                        int timeout = queue.Count > 0 ? (int)Math.Max(1, queue[0].Due - Now) : Timeout.Infinite;
                        Monitor.Wait(gate, timeout);
                    }
                }
                try
                {
                    next.Action();
                }
                catch (Exception e)
                {
                    // On a phone an exception thrown out of UI work ends the app; here it is kept
                    // and reported by the next Phone call.
                    lock (crashes)
                    {
                        crashes.Add(e);
                    }
                    Console.Error.WriteLine("[android] uncaught exception on the UI thread: " + e);
                }
                lock (gate)
                {
                    running = false;
                    lastActivity = Now;
                }
            }
        }

        // Throws the first exception that escaped UI work since the last call.
        public void ThrowCrash()
        {
            Exception first = null;
            lock (crashes)
            {
                if (crashes.Count > 0)
                {
                    first = crashes[0];
                    crashes.Clear();
                }
            }
            if (first != null)
            {
                throw new AppException("The app crashed: " + first.Message, first);
            }
        }

        // Waits until nothing has run on the UI thread for idleMillis, no work is due within that
        // time and no async void method is still under way; false if bound passed first.
        public bool WaitIdle(int idleMillis, int boundMillis)
        {
            long end = Now + boundMillis;
            while (Now < end)
            {
                bool quiet;
                lock (gate)
                {
                    long now = Now;
                    quiet = !running
                        && (context == null || Volatile.Read(ref context.PendingOperations) <= 0)
                        && (queue.Count == 0 || queue[0].Due > now + idleMillis)
                        && now - Interlocked.Read(ref lastActivity) >= idleMillis;
                }
                if (quiet)
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }
    }

    // An exception that escaped the app's UI work, or a host request the front screen can't honour.
    public sealed class AppException : Exception
    {
        public AppException(string message) : base(message)
        {
        }

        public AppException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
