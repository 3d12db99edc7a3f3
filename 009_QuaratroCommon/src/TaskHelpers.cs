using System;
using System.Linq;

namespace Quaratro.Common
{
    public static class TaskHelpers
    {
        /// <summary>
        /// True for a cancellation, also when it comes wrapped in an AggregateException whose every
        /// inner exception is a cancellation.
        /// </summary>
        public static bool IsTaskCancelledException(this Exception exception)
        {
            if (exception is AggregateException aggregateException)
            {
                var inner = aggregateException.Flatten().InnerExceptions;
                return inner.Count > 0 && inner.All(IsTaskCancelledException);
            }
            return exception is OperationCanceledException;
        }
    }
}
