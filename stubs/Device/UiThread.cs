// Stand-in for the phone's main (UI) thread: one thread with a SynchronizationContext that runs activity callbacks, posted work and await continuations.
using AndroidStub;

namespace Device
{
    public sealed class UiThread : SynchronizationContext, IDevice, IDisposable
    {
        readonly object gate = new object();
        readonly List<(long Due, long Seq, Action Action)> queue = new List<(long, long, Action)>();
        readonly Thread thread;
        long seq;
        int operations;
        int abandoned;
        bool running;
        bool stopped;
        long lastActive = Environment.TickCount64;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>An exception that escaped work on the UI thread (on a phone: the app crashes).</summary>
        public event Action<Exception> Crash;

        public bool IsUiThread => Thread.CurrentThread == thread;

        public void Post(Action action, long delayMillis)
        {
            lock (gate)
            {
                queue.Add((Environment.TickCount64 + Math.Max(0, delayMillis), seq++, action));
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
            }
            else
            {
                Invoke(() => d(state));
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // async void methods started on this thread count as pending work until they complete.
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted()
        {
            lock (gate)
            {
                abandoned = Math.Min(abandoned, Interlocked.Decrement(ref operations));
            }
        }

        /// <summary>
        /// The async void methods pending now wait for what no one will do (the answer of a dialog closed unanswered):
        /// they are busy no more.
        /// </summary>
        public void Abandon()
        {
            lock (gate)
            {
                abandoned = Volatile.Read(ref operations);
            }
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>Runs a function on the UI thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsUiThread)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, 0);
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until the UI thread has been idle for quietMillis: nothing running, no async void method pending (but
        /// those that wait for the user, while waitsForUser, or were abandoned), no posted work due within horizonMillis
        /// from the start of the wait. False when timed out.
        /// </summary>
        public bool Settle(int quietMillis, int horizonMillis, int timeoutMillis, Func<bool> waitsForUser)
        {
            long start = Environment.TickCount64;
            long end = start + timeoutMillis;
            while (Environment.TickCount64 < end)
            {
                lock (gate)
                {
                    long now = Environment.TickCount64;
                    // waitsForUser is asked last, while the UI thread runs nothing (it can't start without the gate).
                    bool busy = running || now - lastActive < quietMillis
                        || queue.Any(i => i.Due <= Math.Max(start + horizonMillis, now + quietMillis))
                        || Volatile.Read(ref operations) > abandoned && !waitsForUser();
                    if (!busy)
                    {
                        return true;
                    }
                }
                Thread.Sleep(10);
            }
            return false;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next;
                lock (gate)
                {
                    if (stopped)
                    {
                        return;
                    }
                    long now = Environment.TickCount64;
                    int index = -1;
                    for (int i = 0; i < queue.Count; i++)
                    {
                        if (index < 0 || queue[i].Due < queue[index].Due || queue[i].Due == queue[index].Due && queue[i].Seq < queue[index].Seq)
                        {
                            index = i;
                        }
                    }
                    if (index < 0 || queue[index].Due > now)
                    {
                        Monitor.Wait(gate, index < 0 ? 100 : (int)Math.Min(100, queue[index].Due - now));
                        continue;
                    }
                    next = queue[index].Action;
                    queue.RemoveAt(index);
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Crash?.Invoke(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastActive = Environment.TickCount64;
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                stopped = true;
                Monitor.PulseAll(gate);
            }
        }
    }
}
