/*
 * Runs the background loop that checks for a newer version, downloads it and either starts the
 * update at once or tells connected clients that one is needed. StartChecking creates a
 * cancellation source that is also cancelled when the application exits, then launches CheckAsync
 * without awaiting it. Each loop pass asks the executor whether it may act, fetches an available
 * update, downloads the package, and then looks at the client sessions. No open connections means
 * the update process runs directly; otherwise clients receive "diRequireUpdate" over SignalR.
 * Failures raise the delay multiplier, a successful download resets it, and every pass ends by
 * waiting the calculated delay.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Quaratro.Common;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Infrastructure.Update
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class UpdateCheckGuardian : IUpdateCheckGuardian
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IClientSessionHelper _clientSessionHelper;
        private readonly IUpdateExecutor _updateExecutor;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private readonly IHubContext _hubContext;
        private readonly IUpdateDelayCalculator _delayCalculator;

        /// <summary>
        /// Replaced on each StartChecking call; StopChecking and the application-exit callback
        /// cancel whichever source is current when they run.
        /// </summary>
        private CancellationTokenSource _checkingCancellationTokenSource;

        public UpdateCheckGuardian(
            IClientSessionHelper clientSessionHelper,
            IUpdateExecutor updateExecutor,
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            IHubContext hubContext,
            IUpdateDelayCalculator delayCalculator)
        {
            _clientSessionHelper = clientSessionHelper;
            _updateExecutor = updateExecutor;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _hubContext = hubContext;
            _delayCalculator = delayCalculator;
        }

        public void StartChecking()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater, "StartChecking"))
            {
                try
                {
                    Logger.Info("Start update checker");
                    var applicationExitCancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
                    _checkingCancellationTokenSource = new CancellationTokenSource();
                    // Links application shutdown to the checker: when the exit token fires, the
                    // checking source is cancelled, which ends the delay in CheckAsync.
                    applicationExitCancellationToken.Register(() => _checkingCancellationTokenSource.Cancel());
                    // The returned task is not awaited or stored, so StartChecking returns as soon
                    // as the loop is scheduled, and errors inside the loop are handled only by
                    // CheckAsync's own catch blocks.
                    Task.Factory.StartNew(async () => await CheckAsync(_checkingCancellationTokenSource.Token));
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"An error occurred when starting the update checker task");
                    throw;
                }
            }
        }

        public void StopChecking()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater, "StopChecking"))
            {
                Logger.Info("Triggering update checker stop");
                // The null-conditional makes a stop before any start a no-op.
                _checkingCancellationTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Cancellation surfaces as the exception thrown by Task.Delay in the finally block. It
        /// leaves the inner try, ends the while loop and reaches the outer catch, where it is
        /// logged at debug level.
        /// </summary>
        private async Task CheckAsync(CancellationToken checkCancellationToken)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater, "NewVersionCheck"))
            {
                try
                {   
                    while (!checkCancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            Logger.Info("Check if newer version is available");

                            if (!_updateExecutor.CanDownloadAndUpdate)
                            {
                                // The continue still runs the finally block, so while a download
                                // or update is in progress the loop waits a full delay before
                                // asking again instead of spinning.
                                continue;
                            }

                            if (_updateExecutor.TryGetAvailableUpdate(out var availableUpdate))
                            {
                                // Cancellation is checked again after each slow step (lookup and
                                // download), so a stop requested mid-pass does not go on to start
                                // an update. The break still passes through the finally, whose
                                // Task.Delay with the cancelled token throws at once.
                                if (checkCancellationToken.IsCancellationRequested)
                                {
                                    Logger.Debug("The update checker exit requested.");
                                    break;
                                }

                                using var _ = LoggingManager.SetActionScope("VersionUpdate");
                                var downloadPackageUri = _updateExecutor.DownloadUpdatePackage(availableUpdate);

                                if (checkCancellationToken.IsCancellationRequested)
                                {
                                    Logger.Debug("The update checker exit requested.");
                                    break;
                                }

                                // With no clients connected the update process starts immediately.
                                // With clients connected they are only notified, and the package
                                // stays in the executor's Downloaded state.
                                if (!_clientSessionHelper.HasAnyConnections)
                                {
                                    _updateExecutor.RunUpdateProcess(downloadPackageUri, availableUpdate.UpdateDirectory);
                                }
                                else
                                {
                                    await _hubContext.Clients.All.SendAsync("diRequireUpdate", checkCancellationToken);
                                }

                                // A successful download returns the wait between checks to the
                                // base interval.
                                _delayCalculator.Reset();
                            }
                            else
                            {
                                await _hubContext.Clients.All.SendAsync("diUpToDate", checkCancellationToken);
                                Logger.Info($"Device Integrator is up to date");
                            }
                        }
                        catch (System.IO.IOException ioex)
                        {
                            // Both catch blocks raise the multiplier, so each consecutive failure
                            // lengthens the next wait by one base interval.
                            _delayCalculator.Increment();

                            // Only out-of-disk-space IO errors trigger the
                            // "diRequiresMoreDiskSpaceForUpdate" notification; other IO errors are
                            // just logged.
                            if (ioex.IsOutOfDiskSpaceException())
                            {
                                await _hubContext.Clients.All.SendAsync("diRequiresMoreDiskSpaceForUpdate", checkCancellationToken);
                            }

                            Logger.Error(ioex, "An exception occurred when checking for newer version");
                        }
                        catch (Exception e)
                        {
                            _delayCalculator.Increment();
                            Logger.Error(e, "An exception occurred when checking for newer version");
                        }
                        finally
                        {
                            // Runs after every pass, whether it succeeded, failed or hit continue,
                            // so checks are always spaced by the calculated delay.
                            await Task.Delay(_delayCalculator.Calculate(), checkCancellationToken);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Separates the normal exit caused by a cancelled delay from a real failure;
                    // either way the loop is over and checking does not restart by itself.
                    if (ex.IsTaskCancelledException())
                    {
                        Logger.Debug("The update checker task exited.");
                    }
                    else
                    {
                        Logger.Error(ex, "Unhandled error occurred when running the update checker task");
                    }
                }
            }
        }
    }
}
