/*
 * Takes a Dead instance out of service when the application runs as a Windows service; CanBeUsed
 * is true only for the Service host type. Handle logs a warning pointing to revive.bat, marks the
 * service disabled and then stops it. Any exception is logged and not rethrown, so callers get no
 * signal of a failure.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ServiceCloseHandler : ICloseHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly string KbArticleLink = "https://kb.example/article/deviceintegrator-dead-instance";
        private readonly IApplicationHost _applicationHost;
        private readonly IServiceStateManager _serviceStateManager;
        private readonly IServiceStopper _serviceStopper;

        public ServiceCloseHandler(IApplicationHost applicationHost, IServiceStateManager serviceStateManager, IServiceStopper serviceStopper)
        {
            _serviceStateManager = serviceStateManager;
            _serviceStopper = serviceStopper;
            _applicationHost = applicationHost;
        }

        public bool CanBeUsed() => _applicationHost.IsService();

        public void Handle()
        {
            // Every log entry written until Handle returns, including the error in the catch,
            // falls under LogFile.Application until fileScope is disposed.
            using var fileScope = LoggingManager.SetLogFileScope(LogFile.Application);

            Logger.Warn("Device Integrator service is being disabled. Run revive.bat to bring instance back. For details visit KB article: {0}", KbArticleLink);

            try
            {
                // Disable runs before Stop, so if Disable throws, Stop is skipped. If stopping
                // ends this process, the start mode has already been written.
                _serviceStateManager.Disable();
                _serviceStopper.Stop();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to handle the dead instance.");
            }
        }
    }
}
