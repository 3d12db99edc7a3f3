/*
 * Runs a background loop that waits 15 minutes, asks the provider for environment information and
 * hands it to the sender, then waits six hours and repeats. StartAsync launches the loop with the
 * application-exit cancellation token. The loop ends when that token is cancelled or when Dispose
 * clears the enabled flag, which is checked only between waits. A failure in one round is logged
 * and the loop goes on; a cancellation while waiting ends it with a debug message.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Quaratro.Common;
using Quaratro.Common.Logs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace DeviceIntegrator.Infrastructure
{
    [Dependency(LifetimeScope = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.LifetimeScope.Singleton)]
    public class EnvironmentInformationReporter : IEnvironmentInformationReporter, IDisposable
    {
        private static readonly TimeSpan DeliverTaskInterval = TimeSpan.FromHours(6);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private readonly IEnvironmentInformationProvider _environmentInformationProvider;
        private readonly IEnvironmentInformationSender _environmentInformationSender;
        /// <summary>
        /// Shared by StartAsync, Dispose and the loop. It starts true, and each StartAsync call
        /// sets it to true again.
        /// </summary>
        private bool _isEnvironmentInformationReporterEnabled = true;

        public EnvironmentInformationReporter(
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            IEnvironmentInformationProvider systemInformationProvider,
            IEnvironmentInformationSender environmentInformationSender)
        {
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _environmentInformationProvider = systemInformationProvider;
            _environmentInformationSender = environmentInformationSender;
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "This is background fault protected task.")]
        public Task StartAsync()
        {
            using (LoggingManager.SetLogFileScope(LogFile.DataProcessing, "EnvironmentInformationReporter::Start"))
            {
                try
                {
                    Logger.Info("Start reporting current environment information.");

                    _isEnvironmentInformationReporterEnabled = true;

                    var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();

                    // StartNew with an async lambda returns a task that completes once the lambda
                    // reaches its first await. Awaiting the returned task therefore does not wait
                    // for the reporting loop to finish.
                    return Task.Factory.StartNew(async () =>
                    {
                        await SendDIEnvironmentAsync(cancellationToken);
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to start reporting DI environment information.");
                    // A completed task whose result is false; the caller sees no exception.
                    return Task.FromResult(false);
                }
            }
        }

        public void Dispose()
        {
            using (LoggingManager.SetLogFileScope(LogFile.DataProcessing, "EnvironmentInformationReporter::Stop"))
            {
                Logger.Info("Disposing reporting DI environment information.");
                // Only the flag is cleared. A loop sleeping in Task.Delay keeps waiting until that
                // delay ends or the token is cancelled.
                _isEnvironmentInformationReporterEnabled = false;
            }
        }

        private async Task SendDIEnvironmentAsync(CancellationToken cancellationToken)
        {
            using (LoggingManager.SetActionScope("EnvironmentInformationReporter::Send"))
            {
                try
                {
                    // Cancellation during this first wait throws, and the outer catch handles it.
                    await Task.Delay(TimeSpan.FromMinutes(15), cancellationToken);

                    while (_isEnvironmentInformationReporterEnabled && !cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            // When TryGet fails, nothing is sent this round, but the interval wait
                            // still follows.
                            if (_environmentInformationProvider.TryGet(out EnvironmentInformation environmentInformation))
                            {
                                await _environmentInformationSender
                                    .SendEnvironmentInformationAsync(environmentInformation, cancellationToken);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "An error occurred during reporting DI environment information.");
                        }
                        finally
                        {
                            // Because the wait sits in finally, every round, whether it succeeded
                            // or failed, is spaced by DeliverTaskInterval. A cancellation thrown
                            // here leaves the loop through the outer catch.
                            await Task.Delay(DeliverTaskInterval, cancellationToken);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Cancellation is the normal exit and is logged at debug level. Any other
                    // exception reaching this point ends the loop with an error log.
                    if (TaskHelpers.IsTaskCancelledException(e))
                    {
                        Logger.Debug("The reporting DI environment information task exited.");
                    }
                    else
                    {
                        Logger.Error(e, "Unhandled error occurred during reporting DI environment information.");
                    }
                }
            }
        }
    }
}
