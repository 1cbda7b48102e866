// Stand-in for Mono.Android's Android.OS: Bundle, the main Looper (a message queue run on the main
// thread, with a SynchronizationContext posting to it), Handler, Process and the window token type.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>Saved instance state: none is ever saved here (activities start afresh), so it is always null.</summary>
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder { }

    public class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper _mine;

        readonly List<(long due, long seq, Action action)> _queue = new List<(long, long, Action)>();
        long _seq;
        internal Thread Thread { get; private set; }
        internal bool Quitting { get; private set; }

        public static Looper MainLooper { get; private set; }
        public static Looper MyLooper() => _mine;

        /// <summary>Makes the calling thread the main thread: its looper and SynchronizationContext.</summary>
        internal static Looper PrepareMainLooper()
        {
            MainLooper = _mine = new Looper { Thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
            return MainLooper;
        }

        internal bool IsCurrentThread => Thread == Thread.CurrentThread;

        internal void Post(Action action, long delayMillis)
        {
            lock (_queue)
            {
                if (Quitting)
                    return;
                var due = Environment.TickCount64 + Math.Max(0, delayMillis);
                var i = _queue.Count;
                while (i > 0 && _queue[i - 1].due > due)
                    i--;
                _queue.Insert(i, (due, _seq++, action));
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>Milliseconds until the next message is due, or null when the queue is empty.</summary>
        internal long? NextDueIn()
        {
            lock (_queue)
                return _queue.Count == 0 ? null : Math.Max(0, _queue[0].due - Environment.TickCount64);
        }

        /// <summary>Runs the next message due within waitMillis; false when none came. An exception in a
        /// message is written out as the log would show it, and the loop goes on.</summary>
        internal bool RunNext(int waitMillis)
        {
            Action action;
            lock (_queue)
            {
                var until = Environment.TickCount64 + waitMillis;
                while (true)
                {
                    if (Quitting)
                        return false;
                    var now = Environment.TickCount64;
                    if (_queue.Count > 0 && _queue[0].due <= now)
                        break;
                    if (now >= until)
                        return false;
                    var next = _queue.Count > 0 && _queue[0].due < until ? _queue[0].due : until;
                    Monitor.Wait(_queue, (int)Math.Max(1, next - now));
                }
                action = _queue[0].action;
                _queue.RemoveAt(0);
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
            }
            return true;
        }

        public void Quit()
        {
            lock (_queue)
            {
                Quitting = true;
                _queue.Clear();
                Monitor.PulseAll(_queue);
            }
        }
    }

    class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;
        public LooperSynchronizationContext(Looper looper) { _looper = looper; }

        public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            _looper.Post(() => { try { d(state); } finally { done.Set(); } }, 0);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper; }

        public bool Post(Action action)
        {
            _looper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Post(action, delayMillis);
            return true;
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Killing the app's own process ends the app: its activities are gone and the main looper stops.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Android.App.ActivityThread.Kill();
        }
    }
}
