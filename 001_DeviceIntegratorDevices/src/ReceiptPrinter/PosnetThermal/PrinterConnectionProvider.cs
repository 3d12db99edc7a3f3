/*
 * Keeps a single serial connection to the printer and hands it out to callers. Connect reuses the
 * cached port when it can; otherwise the factory creates a port, which is given a handshake mode
 * and read and write timeouts of 10000, opened, drained and sent an initial command. Dispose
 * closes the cached port, clears it and pauses 500 ms. A failure while creating a port closes the
 * new port, runs Dispose and rethrows, leaving the cache empty.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Threading;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Dependency]
    public class PrinterConnectionProvider : IPrinterConnectionProvider
    {
        private readonly ISerialPortFactory _serialPortFactory;

        /// <summary>
        /// The connection shared by every Connect call; null means none is held.
        /// </summary>
        private ISerialPort _serialPort;

        public PrinterConnectionProvider(ISerialPortFactory serialPortFactory)
        {
            _serialPortFactory = serialPortFactory;
        }

        public ISerialPort Connect(int port)
        {
            // Port numbers become names by prefixing "COM", so 3 becomes "COM3".
            var portName = $"COM{port}";
            return Connect(portName);
        }

        /// <summary>
        /// Reuses the cached port only when it is still open and its name equals the requested
        /// name, ignoring case. Otherwise it is closed and a new one is opened.
        /// </summary>
        public ISerialPort Connect(string portName)
        {
            using (LoggingManager.SetActionScope("Connect"))
            {
                if (_serialPort != null)
                {
                    if (string.Equals(_serialPort.PortName, portName, StringComparison.OrdinalIgnoreCase) == false || _serialPort.IsOpen == false)
                    {
                        Logger.Debug("Serial: {0} ({1}). Requested: {2}.", _serialPort.PortName, _serialPort.IsOpen, portName);
                        // Dispose closes the stale port and sets the field to null so the block
                        // below opens the requested one; it also adds the 500 ms pause.
                        Dispose();
                    }
                }

                if (_serialPort == null)
                {
                    Logger.Debug("Connecting to port {0}", portName);
                    _serialPort = CreateSerialPortConnection(portName);
                }

                return _serialPort;
            }
        }

        private ISerialPort CreateSerialPortConnection(string portName)
        {
            var serialPort = _serialPortFactory.CreatePort(portName);
            try
            {
                serialPort.Handshake = System.IO.Ports.Handshake.RequestToSendXOnXOff;
                
                serialPort.ReadTimeout = 10000;
                serialPort.WriteTimeout = 10000;

                serialPort.Open();
                ThermalCommandHelper.ReadExisting(serialPort);
                Logger.Debug("Configuring error handling...");
                // Written without reading any reply.
                var command = ThermalCommandHelper.CreateCommand("1#e88", false);
                serialPort.Write(command, 0, command.Length);

                Logger.Debug("Connected to serial port {0}", portName);
                return serialPort;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred when creating serial port on {0}", portName);
                // The new port is closed here because it is not yet stored in _serialPort; Dispose
                // then clears the cache and waits before the exception is rethrown.
                serialPort.TryClose();
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Failures inside the try are logged, not thrown. The 500 ms sleep blocks the calling
        /// thread after every disconnect, including those triggered from Connect.
        /// </summary>
        public void Dispose()
        {
            using (LoggingManager.SetActionScope("Disconnect"))
            {
                try
                {
                    _serialPort?.TryClose();
                    _serialPort = null;

                    Logger.Debug("Waiting 500ms after disconnect.");
                    Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to dispose printer serial port connection.");
                }
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
