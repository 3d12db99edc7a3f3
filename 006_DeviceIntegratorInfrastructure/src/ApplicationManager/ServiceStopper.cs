/*
 * Stops DeviceIntegratorService by launching a hidden cmd.exe that runs net stop through
 * IProcessManager. Stop logs and swallows any exception thrown while launching the process, so a
 * caller such as ServiceCloseHandler never reaches its own catch from here.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using NLog;
using System;
using System.Diagnostics;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ServiceStopper : IServiceStopper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IProcessManager _processManager;
        private readonly ProcessStartInfo _stopServiceInfo;

        public ServiceStopper(IProcessManager processManager)
        {
            _processManager = processManager;
            // The start info is built once per instance and reused by every Stop call, so repeated
            // calls launch the same command.
            _stopServiceInfo = new ProcessStartInfo(){WindowStyle = ProcessWindowStyle.Hidden, FileName = "cmd.exe", Arguments = "/C net stop DeviceIntegratorService"};
        }

        public void Stop()
        {
            try
            {
                Logger.Info("{0} will be stopped...", "DeviceIntegratorService");
                _processManager.Create(_stopServiceInfo);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to stop {0}.", "DeviceIntegratorService");
            }
        }
    }
}
