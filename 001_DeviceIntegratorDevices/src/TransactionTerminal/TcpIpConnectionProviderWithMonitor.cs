/*
 * Adds a background reconnect loop to the TCP/IP provider. Initialize parses the address, records
 * it as "ip:port" and starts RunMonitor. Every five seconds RunMonitor checks whether the
 * connector is still connected; if not, it closes the connector, calls OnConnectionLost and tries
 * a new connection. The monitor writes the connector field and Dispose clears it. Initialize and
 * Dispose share a lock, and Dispose also stops the loop by clearing the enabled flag.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.TcpIp;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class TcpIpConnectionProviderWithMonitor : TcpIpConnectionProvider, ITcpIpConnectionProviderWithMonitor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private const int MonitoringIntervalInMs = 5000;
        protected ITcpIpConnector _client;
        /// <summary>
        /// Set by Initialize and cleared by Dispose. Once it is false, the monitor loop ends at its
        /// next check.
        /// </summary>
        private bool _isMonitorEnabled;

        private readonly object TransactionLockObject = new object();

        protected TcpIpConnectionProviderWithMonitor(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
        {
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
        }


        public override bool IsActive
        {
            get { return _isMonitorEnabled; }
        }

        public override bool IsUpAndRunning
        {
            get { return _isMonitorEnabled && _client != null && _client.IsConnected; }
        }

        public override void Initialize(string address)
        {
            if (!TryParseConfiguration(address, out var configuration))
            {
                throw new InvalidOperationException("Unable to connect, invalid TCP/IP connection address.");
            }

            Initialize(configuration.Address, configuration.Port);
        }

        private void Initialize(IPAddress ipAddress, int port)
        {
            lock (TransactionLockObject)
            {
                Address = $"{ipAddress}:{port}";
                Logger.Info("{0}:: Initializing a new connection to the terminal.", ImplementationName);

                _isMonitorEnabled = true;

                var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
                // The task is not kept. The token passed to StartNew only prevents the start if
                // exit was already requested.
                Task.Factory.StartNew(async () => await RunMonitor(ipAddress, port, cancellationToken), cancellationToken);
            }
        }

        public override void Dispose()
        {
            Logger.Debug("Disposing TcpIpConnectionProvider.{0}", ImplementationName);

            lock (TransactionLockObject)
            {
                _isMonitorEnabled = false;
                _client?.Close();
                _client = null;
            }
        }

        private async Task RunMonitor(IPAddress ip, int port, CancellationToken cancellationToken)
        {
            while (_isMonitorEnabled && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (IsUpAndRunning)
                    {
                        await Task.Delay(MonitoringIntervalInMs, cancellationToken);
                        continue;
                    }

                    // Each failed round calls OnConnectionLost again, so listeners are notified
                    // every five seconds while the terminal cannot be reached.
                    CloseConnection();

                    OnConnectionLost();

                    Logger.Info("{0}.RunMonitor::  Trying to connect at {1}:{2}.", ImplementationName, ip, port);

                    // The out argument writes the field directly, so the new connector replaces
                    // the old one even when connecting fails.
                    if (TryConnectToTerminal(ip, port, out _client))
                    {
                        OnConnectionEstablished();
                        Logger.Info("{0} connected to the device", ImplementationName);
                    }
                    else
                    {
                        Logger.Error("{0} can't connect to the device", ImplementationName);
                    }

                    await Task.Delay(MonitoringIntervalInMs, cancellationToken);
                }
                catch (Exception e)
                {
                    if (TaskHelpers.IsTaskCancelledException(e))
                    {
                        Logger.Debug("TCP/IP connection monitor exited");
                        // Cancellation is how application exit ends the loop. Dispose closes and
                        // clears the connector before the method returns.
                        Dispose();
                        return;
                    }
                    Logger.Error(e, "TCP/IP connection monitor exception occurred");
                    CloseConnection();
                    await Task.Delay(MonitoringIntervalInMs, cancellationToken);
                }
            }
        }

        private string ImplementationName => GetType().Name;

        /// <summary>
        /// Closes the connector but keeps the reference; only Dispose sets the field to null.
        /// </summary>
        protected virtual void CloseConnection()
        {
            _client?.Close();
        }
    }
}
