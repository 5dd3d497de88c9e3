// Stand-in for the Android main (UI) thread and its Looper: one thread owns the loop, other
// threads post work to it, and the owner pumps it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost.Headless
{
    public static class MainThreadLoop
    {
        static readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();

        public static int ThreadId { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == ThreadId;

        /// <summary>
        /// Makes the calling thread the main thread: work posted from now on runs on it when it pumps.
        /// </summary>
        public static void Attach()
        {
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
        }

        public static void Post(Action action) => mQueue.Add(action);

        /// <summary>
        /// Runs what is queued now and what that queues in turn, until the queue is empty.
        /// </summary>
        public static int RunPending()
        {
            var count = 0;
            while (mQueue.TryTake(out var action))
            {
                action();
                count++;
            }
            return count;
        }

        /// <summary>
        /// Pumps the loop until the task completes (posted continuations and timers keep running),
        /// then returns its result or throws its exception.
        /// </summary>
        public static void Wait(Task task, TimeSpan? timeout = null)
        {
            var limit = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (!task.IsCompleted)
            {
                if (DateTime.UtcNow > limit)
                    throw new TimeoutException("The main-thread loop waited too long for a task.");
                if (mQueue.TryTake(out var action, 10))
                    action();
            }
            task.GetAwaiter().GetResult();
        }

        public static T Wait<T>(Task<T> task, TimeSpan? timeout = null)
        {
            Wait((Task)task, timeout);
            return task.Result;
        }

        /// <summary>
        /// Pumps the loop until the token is cancelled or Quit is called.
        /// </summary>
        public static void Run(CancellationToken token = default)
        {
            mQuit = false;
            while (!mQuit && !token.IsCancellationRequested)
            {
                if (mQueue.TryTake(out var action, 50))
                    action();
            }
        }

        static volatile bool mQuit;

        public static void Quit() => Post(() => mQuit = true);

        sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => mQueue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    mQueue.Add(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
