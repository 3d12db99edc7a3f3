using System;
using System.Threading.Tasks;

namespace Quaratro.Common
{
    /// <summary>
    /// Runs an async method to its end from synchronous code. The task runs on the thread pool, so
    /// a captured synchronization context cannot deadlock the wait.
    /// </summary>
    public static class AsyncHelper
    {
        public static void RunSync(Func<Task> func)
        {
            Task.Run(func).GetAwaiter().GetResult();
        }

        public static T RunSync<T>(Func<Task<T>> func)
        {
            return Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
