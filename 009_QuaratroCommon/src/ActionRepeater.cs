using System;
using System.Threading;
using NLog;

namespace Quaratro.Common
{
    /// <summary>
    /// Runs an action up to attemptsToRepeat times in all, waiting delayMiliseconds after each
    /// failure; the last failure is rethrown. onError runs after every failure that is tried again.
    /// </summary>
    public static class ActionRepeater
    {
        private const int DefaultAttemptsToRepeat = 3;
        private const int DefaultDelayMiliseconds = 500;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void RepeatOnError(Action action)
        {
            // The defaults are 3 attempts with 500 ms between them.
            RepeatOnError(ToFunc(action), null, DefaultAttemptsToRepeat, DefaultDelayMiliseconds, null, null);
        }

        public static void RepeatOnError(Action action, int attemptsToRepeat, int delayMiliseconds)
        {
            RepeatOnError(ToFunc(action), null, attemptsToRepeat, delayMiliseconds, null, null);
        }

        public static void RepeatOnError(Action action, string logContext, string actionName)
        {
            RepeatOnError(ToFunc(action), null, DefaultAttemptsToRepeat, DefaultDelayMiliseconds, logContext, actionName);
        }

        public static void RepeatOnError(Action action, Action<Exception> onError, int attemptsToRepeat,
            int delayMiliseconds, string logContext, string actionName)
        {
            RepeatOnError(ToFunc(action), onError, attemptsToRepeat, delayMiliseconds, logContext, actionName);
        }

        public static T RepeatOnError<T>(Func<T> func, int attemptsToRepeat, int delayMiliseconds)
        {
            return RepeatOnError(func, null, attemptsToRepeat, delayMiliseconds, null, null);
        }

        public static T RepeatOnError<T>(Func<T> func, string logContext, string actionName)
        {
            return RepeatOnError(func, null, DefaultAttemptsToRepeat, DefaultDelayMiliseconds, logContext, actionName);
        }

        private static T RepeatOnError<T>(Func<T> func, Action<Exception> onError, int attemptsToRepeat,
            int delayMiliseconds, string logContext, string actionName)
        {
            // attempt counts from 1, so attemptsToRepeat is the total number of runs. A value of 1
            // or less means one run and no retry.
            for (var attempt = 1; ; attempt++)
            {
                // The filter lets the exception of the last attempt propagate unwrapped, with its
                // original stack.
                try
                {
                    return func();
                }
                catch (Exception e) when (attempt < attemptsToRepeat)
                {
                    // The overloads without logContext and actionName pass null, so the log line
                    // shows them empty.
                    Logger.Warn(e, "{0} {1}: attempt {2} of {3} failed, trying again", logContext, actionName, attempt, attemptsToRepeat);
                    // An exception thrown by onError escapes the loop and ends the retries.
                    onError?.Invoke(e);
                    if (delayMiliseconds > 0)
                    {
                        // This blocks the calling thread and cannot be cancelled. With the
                        // defaults a failing action blocks for 2 × 500 ms = 1 s in all.
                        Thread.Sleep(delayMiliseconds);
                    }
                }
            }
        }

        /// <summary>
        /// Lets one loop serve both Action and Func; the null result is discarded.
        /// </summary>
        private static Func<object> ToFunc(Action action)
        {
            return () =>
            {
                action();
                return null;
            };
        }
    }
}
