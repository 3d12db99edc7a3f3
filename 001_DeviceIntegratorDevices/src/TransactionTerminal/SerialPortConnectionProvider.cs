/*
 * Keeps a serial link to a terminal open in the background and forwards incoming bytes as Received
 * events. Initialize stores the address and starts a long-running monitor loop that opens the port
 * at 9600 baud, 8 data bits, no parity and one stop bit whenever it is missing or closed, then
 * waits two seconds before checking again. The monitor replaces the shared port object, while Send
 * and the DataReceived handler only use it. Dispose only signals cancellation, and the loop then
 * closes the port on its way out. Initialize must run before Dispose, because it creates the token
 * source.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using StopBits = System.IO.Ports.StopBits;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class SerialPortConnectionProvider : ConnectionProvider, ISerialPortConnectionProvider
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Pause between monitor iterations. The delay takes the cancellation token, so cancelling
        /// ends the wait at once.
        /// </summary>
        private static readonly TimeSpan MonitorInterval = TimeSpan.FromSeconds(2);
        private readonly IApplicationExitCancellationTokenManager _applicationExitsCancellationTokenManager;

        private Task _monitorTask;
        private ISerialPort _serialPort;
        private CancellationTokenSource _monitorCancellationTokenSource;

        public override bool IsActive
        {
            // The stored task is the unwrapped monitor loop, so it stays incomplete while the loop runs.
            get { return _monitorTask != null && !_monitorTask.IsCompleted; }
        }

        public override bool IsUpAndRunning
        {
            get { return _serialPort?.IsOpen ?? false; }
        }

        public event EventHandler<byte[]> Received;

        protected SerialPortConnectionProvider(IApplicationExitCancellationTokenManager applicationExitsCancellationTokenManager)
        {
            _applicationExitsCancellationTokenManager = applicationExitsCancellationTokenManager;
        }

        public override void Initialize(string address)
        {
            Address = address;

            var applicationExitCancellationToken = _applicationExitsCancellationTokenManager.GetCancellationToken();
            _monitorCancellationTokenSource = new CancellationTokenSource();
            // Application exit cancels the same token source that Dispose cancels, so either one
            // ends the monitor loop.
            applicationExitCancellationToken.Register(() => _monitorCancellationTokenSource.Cancel());

            _monitorTask = Task.Factory.StartNew(async () => await MonitorAsync(address, _monitorCancellationTokenSource.Token), TaskCreationOptions.LongRunning).Unwrap();
        }

        private async Task MonitorAsync(string address, CancellationToken cancellationToken)
        {
            // The address is a bare port number, so "3" becomes "COM3".
            var port = $"COM{address}";
            using (LoggingManager.SetActionScope($"Monitor::{port}"))
            {
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            // A port that failed to open earlier is still stored but closed, so it
                            // is disposed here and a new one is built.
                            if (_serialPort == null || !_serialPort.IsOpen)
                            {
                                DisposeSerialPort();

                                _serialPort = new SerialPortWrapper(port, 9600, Parity.None, 8, StopBits.One);
                                _serialPort.DataReceived += OnDataReceived;
                                _serialPort.ReadBufferSize = 5000;
                                _serialPort.WriteBufferSize = 5000;
                                _serialPort.ReadTimeout = 2000;
                                _serialPort.WriteTimeout = 2000;
                                _serialPort.Open();

                                OnConnectionEstablished();
                                // continue still passes through the finally below, so a successful
                                // open is also followed by the two-second delay.
                                continue;
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.Error(exception, "Could not established connection to {0}", port);
                        }
                        finally
                        {
                            // Cancelling during this delay throws from the finally block, which
                            // the inner catch does not handle, so the exception reaches the outer
                            // catch.
                            await Task.Delay(MonitorInterval, cancellationToken);
                        }
                    }
                    Logger.Info("Received cancellation request.");
                }
                catch (Exception exception)
                {
                    // Cancellation is the normal way out and is logged at debug level. The outer
                    // finally still closes the port.
                    if (TaskHelpers.IsTaskCancelledException(exception))
                    {
                        Logger.Debug("The COM monitor task exited.");
                        return;
                    }
                    Logger.Error(exception, "Unhandled exception occurred when monitoring the COM port");
                }
                finally
                {
                    DisposeSerialPort();
                }
            }
        }

        /// <summary>
        /// Calls OnConnectionLost on every call, even when no port was stored yet, so the first
        /// connection attempt is preceded by a lost notification.
        /// </summary>
        private void DisposeSerialPort()
        {
            try
            {
                Logger.Debug("Disposing serial port {0}", _serialPort?.PortName);
                _serialPort?.TryClose();
                _serialPort = null;
                OnConnectionLost();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on disposing serial port connection.");
            }
        }

        public override void Dispose()
        {
            using (LoggingManager.SetActionScope("Dispose"))
            {
                Logger.Info("Stopping COM port monitor.");
                // Only requests cancellation. The port is closed later by the monitor's finally
                // block, not before this method returns.
                _monitorCancellationTokenSource.Cancel();
            }
        }

        public void Send(byte[] data)
        {
            // Writes straight to the current port, using its 2000 ms write timeout. There is no
            // queue and no reconnect here.
            _serialPort.Write(data, 0, data.Length);
        }

        protected virtual void OnReceived(byte[] buffer)
        {
            Received?.Invoke(this, buffer);
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var protocolByteBuffer = new byte[5000];
                int numberOfBytesRead;
                int readBytes;
                var n = 0;
                // Polls every 10 ms until the waiting byte count stops growing, then reads that
                // many bytes in one call. For example, counts of 12, 20 and 20 end the loop at 20,
                // and one 20-byte array is raised.
                do
                {
                    numberOfBytesRead = n;
                    Thread.Sleep(10);
                    n = _serialPort.BytesToRead;
                } while (numberOfBytesRead < n);
                // Nothing is raised when no bytes are waiting. The raised array is trimmed to the
                // count that Read returned.
                if (numberOfBytesRead > 0)
                    if ((readBytes = _serialPort.Read(protocolByteBuffer, 0, numberOfBytesRead)) > 0)
                        OnReceived(protocolByteBuffer.Take(readBytes).ToArray());
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so they do not propagate out of the
                // DataReceived handler.
                Logger.Error(exception, "Exception occurred on handling received data");
            }
        }
    }
}
