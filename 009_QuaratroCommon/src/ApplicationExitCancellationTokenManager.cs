using System.Threading;

namespace Quaratro.Common
{
    public sealed class ApplicationExitCancellationTokenManager : IApplicationExitCancellationTokenManager
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public CancellationToken GetCancellationToken()
        {
            return _cancellationTokenSource.Token;
        }

        public void NotifyApplicationExit()
        {
            // Registered callbacks run on this thread, and their exceptions come back here as an
            // AggregateException.
            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            // After this, calling NotifyApplicationExit throws ObjectDisposedException.
            _cancellationTokenSource.Dispose();
        }
    }
}
