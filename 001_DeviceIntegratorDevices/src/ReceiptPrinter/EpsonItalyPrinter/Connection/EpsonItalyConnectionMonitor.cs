/*
 * Runs a background loop that keeps asking the printer host for its state, only to keep the
 * connection checked and to log failures. StartMonitoring creates a cancellation source linked to
 * the application exit token, sets the shared enabled flag and launches the loop. StopMonitoring
 * only clears the flag. The loop ends when it sees the flag cleared or its token cancelled, and it
 * waits the configured interval between checks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using TaskHelpers = Quaratro.Common.TaskHelpers;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.Connection
{
    /// <summary>
    /// Singleton lifetime, so one monitor and its enabled flag are shared across the application.
    /// </summary>
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class EpsonItalyConnectionMonitor : IEpsonItalyConnectionMonitor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IEpsonConnectionMonitorAppSettings _settings;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private readonly IEpsonItalyApiClient _apiClient;
        /// <summary>
        /// The loop reads this before each check, so clearing it stops the loop only after the
        /// current wait ends, which can be up to one full interval later.
        /// </summary>
        private bool _isPrinterConnectionMonitorEnabled = true;
        private CancellationTokenSource _monitorCancellationTokenSource;

        public EpsonItalyConnectionMonitor(IEpsonConnectionMonitorAppSettings settings,
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            IEpsonItalyApiClient apiClient)
        {
            _settings = settings;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _apiClient = apiClient;
        }

        public void StartMonitoring()
        {
            using var scope = LoggingManager.SetActionScope("EpsonItalyConnectionMonitor::Start");

            Logger.Info("Starting Epson Italy printer connection monitoring");

            // Calling Start again cancels the loop started by the previous call.
            _monitorCancellationTokenSource?.Cancel();
            _monitorCancellationTokenSource?.Dispose();
            // Linked to the exit token, so the loop ends on application exit as well as on the
            // next StartMonitoring call.
            _monitorCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_applicationExitCancellationTokenManager.GetCancellationToken());
            _isPrinterConnectionMonitorEnabled = true;

            var cancellationToken = _monitorCancellationTokenSource.Token;

            // The async lambda makes StartNew return a Task that wraps the loop's Task. Both are
            // discarded, so the loop reports problems only through its own logging.
            _ = Task.Factory.StartNew(async () => await MonitorConnectionAsync(cancellationToken), cancellationToken);
        }

        public void StopMonitoring()
        {
            using var _ = LoggingManager.SetActionScope("EpsonItalyConnectionMonitor::Stop");

            Logger.Info("Stop Epson Italy printer connection monitoring");
            _isPrinterConnectionMonitorEnabled = false;
        }

        private async Task MonitorConnectionAsync(CancellationToken cancellationToken)
        {
            using var _ = LoggingManager.SetActionScope("EpsonItalyConnectionMonitor::Check");

            try
            {
                while (_isPrinterConnectionMonitorEnabled && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // The returned state is ignored. An unreachable host yields a response
                        // with ErrorCode set rather than an exception, and the client logs that
                        // failure itself.
                        _apiClient.GetPrinterState();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while checking connection state.");
                    }
                    finally
                    {
                        // Placed in finally so a failed check still waits before the next one.
                        // With an interval of 30, a check starts about every 30 seconds plus the
                        // call's duration. Cancellation ends the wait with an exception that the
                        // outer catch handles.
                        await Task.Delay(TimeSpan.FromSeconds(_settings.CheckConnectionIntervalInSeconds),
                            cancellationToken);
                    }
                }
            }
            catch (Exception e)
            {
                // Cancellation on application exit or by a later Start is the normal way out, so it
                // is logged at debug and not as an error.
                if (TaskHelpers.IsTaskCancelledException(e))
                {
                    Logger.Debug("EpsonItalyConnectionMonitor.MonitorConnectionAsync task exited.");
                    return;
                }

                Logger.Error(e,
                    "Unhandled error occurred when running the EpsonItalyConnectionMonitor.MonitorConnectionAsync task");
            }
        }
    }
}
