using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Quaratro.Common;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Infrastructure.Network
{
    /// <summary>
    /// Singleton, so every subscriber hears the same events. Checks every MonitoringInterval ms
    /// until stopped or the application exits; InternetConnectionLost fires when a check fails
    /// after a connected one, InternetReconnected when a check succeeds after a failed one.
    /// </summary>
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public sealed class InternetConnectionMonitor : IInternetConnectionMonitor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IInternetConnectionChecker _checker;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private CancellationTokenSource _monitoringCancellation;
        /// <summary>
        /// The state starts as Unknown, so the first check never raises an event.
        /// </summary>
        private ConnectionState _state = ConnectionState.Unknown;

        public InternetConnectionMonitor(IInternetConnectionChecker checker, IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
        {
            _checker = checker;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        }

        public event Action InternetConnectionLost;

        public event Action InternetReconnected;

        public void StartMonitoring()
        {
            using (LoggingManager.SetActionScope("InternetConnectionMonitor::Start"))
            {
                Logger.Info("Starting internet connection monitoring every {0} ms", _checker.Configuration.MonitoringInterval);
                // Cancels any loop already running, so a second start never leaves two loops
                // checking and raising events.
                StopMonitoring();
                // Linked to the application exit token, so exiting stops the loop without a call
                // to StopMonitoring.
                var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_applicationExitCancellationTokenManager.GetCancellationToken());
                _monitoringCancellation = cancellation;
                // The task is not awaited. The catches inside MonitorAsync keep its exceptions
                // from going unobserved.
                _ = Task.Run(() => MonitorAsync(cancellation.Token));
            }
        }

        public void StopMonitoring()
        {
            // Exchange hands the source to exactly one caller, so concurrent stops cancel it once,
            // and a stop with nothing running does nothing.
            Interlocked.Exchange(ref _monitoringCancellation, null)?.Cancel();
        }

        private async Task MonitorAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    OnChecked(await _checker.CheckInternetConnectionAsync());
                    // The delay comes after the check, so the first check runs as soon as
                    // monitoring starts.
                    await Task.Delay(_checker.Configuration.MonitoringInterval, cancellationToken);
                }
                catch (Exception e) when (e.IsTaskCancelledException())
                {
                    // A cancelled check or delay ends the loop without an error log.
                    return;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Internet connection check failed");
                    // ContinueWith absorbs the cancellation of this delay. A stop during the
                    // back-off then ends the loop at the while condition instead of throwing out
                    // of the catch.
                    await Task.Delay(_checker.Configuration.MonitoringInterval, cancellationToken).ContinueWith(_ => { });
                }
            }
        }

        private void OnChecked(ConnectionState state)
        {
            // Runs on the monitoring task, so event handlers run there and not on the thread that
            // called StartMonitoring.
            var previous = _state;
            _state = state;
            if (previous == ConnectionState.Connected && state == ConnectionState.Disconnected)
            {
                Logger.Warn("Internet connection lost");
                InternetConnectionLost?.Invoke();
            }
            else if (previous == ConnectionState.Disconnected && state == ConnectionState.Connected)
            {
                Logger.Info("Internet connection restored");
                InternetReconnected?.Invoke();
            }
        }
    }
}
