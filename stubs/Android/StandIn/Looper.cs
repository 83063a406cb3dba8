// Stand-in for Android's main looper: one thread that runs posted work in order, with a
// SynchronizationContext installed so that ObserveOn(SynchronizationContext.Current),
// async continuations and RunOnUiThread land on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public class Looper
    {
        readonly object _lock = new object();
        readonly LinkedList<(DateTime due, Action work)> _queue = new LinkedList<(DateTime, Action)>();
        Thread _thread;
        bool _busy;

        public SynchronizationContext Context { get; }

        /// <summary>Exceptions thrown by posted work (the app would have crashed on them).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public Looper()
        {
            Context = new LooperContext(this);
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        void EnsureStarted()
        {
            lock (_lock)
            {
                if (_thread != null)
                    return;
                _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                _thread.Start();
            }
        }

        public void Post(Action work) => PostDelayed(work, 0);

        public void PostDelayed(Action work, long delayMillis)
        {
            EnsureStarted();
            lock (_lock)
            {
                var due = DateTime.UtcNow.AddMilliseconds(delayMillis);
                var node = _queue.Last;
                while (node != null && node.Value.due > due)
                    node = node.Previous;
                if (node == null)
                    _queue.AddFirst((due, work));
                else
                    _queue.AddAfter(node, (due, work));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Runs the work on the main thread and waits for it; rethrows its exception.</summary>
        public void Run(Action work)
        {
            // A call made on the main thread runs inline rather than being queued behind the work
            // already posted.
            if (IsCurrent)
            {
                work();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { work(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new AggregateException(error);
        }

        public T Run<T>(Func<T> work)
        {
            T result = default;
            Run(() => { result = work(); });
            return result;
        }

        /// <summary>Waits until no work is due now and none is running.</summary>
        public void WaitIdle()
        {
            EnsureStarted();
            lock (_lock)
            {
                while (_busy || (_queue.First != null && _queue.First.Value.due <= DateTime.UtcNow))
                    Monitor.Wait(_lock, 20);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action work;
                lock (_lock)
                {
                    _busy = false;
                    Monitor.PulseAll(_lock);
                    while (true)
                    {
                        var first = _queue.First;
                        if (first != null)
                        {
                            var wait = first.Value.due - DateTime.UtcNow;
                            if (wait <= TimeSpan.Zero)
                                break;
                            Monitor.Wait(_lock, wait);
                        }
                        else
                            Monitor.Wait(_lock);
                    }
                    work = _queue.First.Value.work;
                    _queue.RemoveFirst();
                    _busy = true;
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // Posted work that throws is recorded and the loop goes on; on Android the
                    // same exception on the main thread would end the app.
                    lock (Errors)
                        Errors.Add(e);
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                }
            }
        }

        class LooperContext : SynchronizationContext
        {
            readonly Looper _looper;
            public LooperContext(Looper looper) { _looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _looper.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
