/*
 * Keeps a serial port usable in the background. StartMonitoring launches a loop that checks the
 * port every five seconds and reopens it when it is listed by the system but closed. The loop runs
 * until the instance is disposed or the application exit token is cancelled, and it never starts
 * for a null port. Dispose only clears a flag, so the loop notices on its next pass, up to one
 * interval later. StartMonitoring sets the flag again, and every loop the instance started shares
 * that flag.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using LogManager = NLog.LogManager;
using Logger = NLog.Logger;

namespace DeviceIntegrator.Infrastructure.SerialPort
{
    [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
    public class SerialPortMonitor : ISerialPortMonitor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan MonitorCheckInterval = TimeSpan.FromSeconds(5);

        private readonly ISerialPortChecker _serialPortChecker;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        /// <summary>
        /// Read by the background loop without a lock; it stays true until Dispose runs.
        /// </summary>
        private bool _isSerialPortMonitorEnabled = true;

        public SerialPortMonitor(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager, ISerialPortChecker serialPortChecker)
        {
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _serialPortChecker = serialPortChecker;
        }

        public void StartMonitoring(ISerialPort serialPort)
        {
            using (LoggingManager.SetActionScope(nameof(SerialPortMonitor) + "::Start"))
            {
                Logger.Info("Start monitoring serial port: {0}", serialPort?.PortName);
                _isSerialPortMonitorEnabled = true;
                var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
                // Fire and forget: the returned task is not kept, so errors surface only through
                // the loop's own logging.
                Task.Factory.StartNew(async () => await MonitorConnectionAsync(serialPort, cancellationToken));
            }
        }

        public void Dispose()
        {
            using (LoggingManager.SetActionScope(nameof(SerialPortMonitor) + "::Stop"))
            {
                Logger.Info("Triggering serial port monitoring stop");
                _isSerialPortMonitorEnabled = false;
            }
        }

        #region Private methods
        private async Task MonitorConnectionAsync(ISerialPort serialPort, CancellationToken cancellationToken)
        {
            using (LoggingManager.SetActionScope(nameof(SerialPortMonitor) + "::Check"))
            {
                try
                {
                    // A null port ends the loop before the first pass.
                    while (serialPort != null && _isSerialPortMonitorEnabled && !cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            #region Checking

                            // Each continue below still runs the finally block, so every pass
                            // waits the full interval.
                            if (serialPort.IsOpen && _serialPortChecker.IsPresent(serialPort.PortName))
                            {
                                continue;
                            }

                            // A port that is missing from the system list is only logged; a reopen
                            // is tried once it reappears.
                            if (!_serialPortChecker.IsPresent(serialPort.PortName))
                            {
                                Logger.Error("The serial port {0} is not present. Available ports: {1}", serialPort.PortName, GetAvailableSerialPortNames());
                                continue;
                            }

                            Logger.Info("Serial port is not connected, trying to reconnect: {0}...", serialPort.Dump());
                            // Closes first so the reopen starts from a closed port. The wrapper
                            // logs failures of either step, and only the open result is checked.
                            serialPort.TryClose();
                            if (!serialPort.TryOpen())
                            {
                                Logger.Error("Unable to open serial port {0}. Available ports: {1}", serialPort.PortName, GetAvailableSerialPortNames());
                                continue;
                            }

                            Logger.Info("Serial port: {0} reconnected", serialPort.PortName);
                        }
                        #endregion
                        #region Error handling

                        catch (Exception e)
                        {
                            // Any unexpected error closes the port, so the next pass finds it
                            // closed and tries to reopen it.
                            Logger.Error(e, "An error occurred during reconnect attempt to: {0}", serialPort?.Dump());
                            serialPort?.TryClose();
                        }

                        #endregion
                        #region Throttle

                        finally
                        {
                            // Cancelling the token makes this delay throw. Because it runs in
                            // finally, that exception bypasses the inner catch and ends the loop
                            // through the outer one.
                            await Task.Delay(MonitorCheckInterval, cancellationToken);
                        }

                        #endregion
                    }
                }
                catch (Exception e)
                {
                    // Cancellation is the normal exit and is logged at debug level only.
                    if (e.IsTaskCancelledException())
                    {
                        Logger.Debug("The serial port monitor task exited.");
                        return;
                    }

                    Logger.Error(e, "Unhandled error occurred when running the serial port ({0}) monitor task", serialPort?.Dump());
                }
            }
        }

        private static string GetAvailableSerialPortNames()
        {
            try
            {
                // The list only enriches error logs, so a failure here yields an empty string
                // instead of an exception.
                var availableSerialPorts = System.IO.Ports.SerialPort.GetPortNames();
                return string.Join(", ", availableSerialPorts);
            }
            catch (Exception)
            {
                // ignored
            }

            return string.Empty;
        }
        #endregion
    }
}
