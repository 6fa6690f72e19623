/*
 * Runs async delegates to completion from synchronous code, starting each on the thread pool and
 * blocking the caller until it finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Data.CommonMethods
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _taskFactory = new(
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        /// <summary>
        /// Unwrap gives the inner task, so the wait covers func's own work, and GetResult rethrows
        /// its first exception unwrapped.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func) =>
            _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        public static void RunSync(Func<Task> func) =>
            _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }
}
