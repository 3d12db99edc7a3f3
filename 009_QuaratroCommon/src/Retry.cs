using System;
using System.Collections.Generic;
using System.Threading;

namespace Quaratro.Common
{
    public static class Retry
    {
        /// <summary>
        /// Up to maxTryCount attempts retryInterval apart. Gives up with an AggregateException of
        /// every failure, or with OperationCanceledException as soon as the token is cancelled.
        /// </summary>
        public static T Do<T>(Func<T> action, TimeSpan retryInterval, CancellationToken cancellationToken, int maxTryCount = 3)
        {
            var exceptions = new List<Exception>();
            for (var attempt = 0; attempt < maxTryCount; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (attempt > 0 && cancellationToken.WaitHandle.WaitOne(retryInterval))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                try
                {
                    return action();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }
            throw new AggregateException(exceptions);
        }
    }
}
