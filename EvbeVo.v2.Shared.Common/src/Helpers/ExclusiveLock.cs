using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Shared.Common.Helpers
{
    /// <summary>
    /// Exclusive lock
    /// </summary>
    public class ExclusiveLock
    {

        /// <summary>
        /// The initial count is 1 and the maximum is 1, so at most one caller runs inside the lock
        /// at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// This is the length of a single wait attempt, not the total wait. A caller's timeout
        /// replaces only this per-attempt length.
        /// </summary>
        private readonly TimeSpan defaultTimeOut = TimeSpan.FromMilliseconds(100);
        
        /// <summary>
        /// This is the total wait budget in seconds, and callers cannot override it. With 100 ms
        /// attempts that is about 300 tries before giving up.
        /// </summary>
        private readonly int defaultWaitingTime = 30; //wachttijd in seconden        


        /// <summary>
        /// maak een lock opbasis van een funcite
        /// </summary>
        /// <param name="func"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task ExecuteLocked(Func<Task> func, CancellationToken cancellationToken = new CancellationToken(), TimeSpan? timeout = null)
        {
            timeout = timeout ?? defaultTimeOut;

            bool acquired;
            var stopwatch = Stopwatch.StartNew();
            while (!(acquired = await semaphore.WaitAsync(timeout.Value, cancellationToken)) && stopwatch.Elapsed.TotalSeconds < defaultWaitingTime) ;
            stopwatch.Stop();

            // On timeout the function is never run and nothing is released. The caller gets a
            // TimeoutException so that the skipped work is visible.
            if (!acquired)
            {//timeout pakken we niet meer vast als we te lang wachten op de lock
                throw new TimeoutException("Could not acquire the lock within the waiting time.");
            }

            try
            {
                await func();
            }
            finally
            {
                // The semaphore is released only on the path where it was acquired, and always,
                // even if func throws. This keeps the count from going above 1 or staying stuck at
                // 0.
                semaphore.Release();
            }
        }

        /// <summary>
        /// maak een lock opbasis van een funcite
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<T> ExecuteLocked<T>(Func<Task<T>> func, CancellationToken cancellationToken = new CancellationToken(), TimeSpan? timeout = null)
        {
            timeout = timeout ?? defaultTimeOut;

            bool acquired;
            var stopwatch = Stopwatch.StartNew();
            while (!(acquired = await semaphore.WaitAsync(timeout.Value, cancellationToken)) && stopwatch.Elapsed.TotalSeconds < defaultWaitingTime) ;
            stopwatch.Stop();

            if (!acquired)
            {//timeout                
                // On timeout this throws a TimeoutException instead of returning a value, so
                // callers cannot mistake it for a real result.
                throw new TimeoutException("Could not acquire the lock within the waiting time.");
            }

            try
            {
                return await func();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// maak een lock van een action
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task ExecuteLockedAction(Action action, CancellationToken cancellationToken = new CancellationToken(), TimeSpan? timeout = null)
        {
            timeout = timeout ?? defaultTimeOut;

            bool acquired;
            var stopwatch = Stopwatch.StartNew();
            while (!(acquired = await semaphore.WaitAsync(timeout.Value, cancellationToken)) && stopwatch.Elapsed.TotalSeconds < defaultWaitingTime) ;
            stopwatch.Stop();

            if (!acquired)
            {//timeout pakken we niet meer vast als we te lang wachten op de lock
                throw new TimeoutException("Could not acquire the lock within the waiting time.");
            }

            try
            {
                // The action runs synchronously while the lock is held, so a long action blocks
                // every other caller for that whole time.
                action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// maak een lock van een action
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<T> ExecuteLockedAction<T>(Func<T> action, CancellationToken cancellationToken = new CancellationToken(), TimeSpan? timeout = null)
        {
            timeout = timeout ?? defaultTimeOut;

            bool acquired;
            var stopwatch = Stopwatch.StartNew();
            while (!(acquired = await semaphore.WaitAsync(timeout.Value, cancellationToken)) && stopwatch.Elapsed.TotalSeconds < defaultWaitingTime) ;
            stopwatch.Stop();

            if (!acquired)
            {//timeout                
                throw new TimeoutException("Could not acquire the lock within the waiting time.");
            }

            try
            {
               return action();
            }
            finally
            {
                semaphore.Release();
            }
        }

    }
}
