/*
 * Gives the scanner SDK an ISynchronizeInvoke that runs delegates on the thread pool under one
 * lock. A minimal IAsyncResult carries the return value, or the caught exception, back to
 * EndInvoke.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Xperix;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    internal sealed class SimpleAsyncResult : IAsyncResult
    {
        private object _state;

        public bool IsCompleted { get; set; }
        public WaitHandle AsyncWaitHandle { get; internal set; }
        public object AsyncState
        {
            get
            {
                // Reading the result rethrows any exception captured on the worker, so EndInvoke
                // surfaces the failure. Because of DynamicInvoke, that exception is a
                // TargetInvocationException wrapping the delegate's own.
                if (Exception != null)
                {
                    throw Exception;
                }
                return _state;
            }
            internal set => _state = value;
        }
        public bool CompletedSynchronously => IsCompleted;
        internal Exception Exception { get; set; }
    }

    internal sealed class SimpleSyncObject : ISynchronizeInvoke
    {
        private readonly object _sync;

        public SimpleSyncObject()
        {
            _sync = new object();
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var result = new SimpleAsyncResult();
            var waitHandle = new ManualResetEvent(false);
            result.AsyncWaitHandle = waitHandle;

            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    result.AsyncState = Invoke(method, args);
                }
                catch (Exception e)
                {
                    result.Exception = e;
                }

                // IsCompleted is set before the handle is signalled, so a waiter woken by the
                // handle finds the result already stored.
                result.IsCompleted = true;
                waitHandle.Set();
            });

            return result;
        }

        public object EndInvoke(IAsyncResult result)
        {
            if (!result.IsCompleted)
                result.AsyncWaitHandle.WaitOne();
            return result.AsyncState;
        }

        public object Invoke(Delegate method, object[] args)
        {
            // One lock per instance serializes every call, whether synchronous or queued.
            lock (_sync)
            {
                return method.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// Always true, so callers always route through Invoke or BeginInvoke.
        /// </summary>
        public bool InvokeRequired => true;
    }
}
