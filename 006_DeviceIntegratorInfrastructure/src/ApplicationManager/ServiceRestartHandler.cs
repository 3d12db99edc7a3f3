/*
 * Restarts the application when it runs as a Windows service by launching a hidden cmd.exe that
 * stops and then starts DeviceIntegratorService. CanBeUsed limits it to the Service host type,
 * which complements ConsoleRestartHandler.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using NLog;
using System.Diagnostics;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ServiceRestartHandler : IRestartHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationHost _applicationHost;
        private readonly IProcessManager _processManager;

        public ServiceRestartHandler(IApplicationHost applicationHost, IProcessManager processManager)
        {
            _applicationHost = applicationHost;
            _processManager = processManager;
        }

        public bool CanBeUsed() => _applicationHost.IsService();

        public void Handle()
        {
            Logger.Info("Trying to restart the app...");
            // The single & makes net start run whether or not net stop succeeded. Handle only
            // launches the process and catches no exception itself.
            _processManager.Create(new ProcessStartInfo(){WindowStyle = ProcessWindowStyle.Hidden, FileName = "cmd.exe", Arguments = "/C net stop DeviceIntegratorService & net start DeviceIntegratorService"});
        }
    }
}
