/*
 * Provides a cancellation token and a call that signals application exit; it is also disposable.
 */
using System;
using System.Threading;

namespace Quaratro.Common
{
    public interface IApplicationExitCancellationTokenManager : IDisposable
    {
        CancellationToken GetCancellationToken();

        void NotifyApplicationExit();
    }
}
