/*
 * Connects a Promag RFID reader on a serial port and broadcasts each card number it reads to all
 * SignalR clients. Initialize opens the port at 8 data bits, no parity and one stop bit, hooks
 * DataReceived and starts the port monitor. Each event then hands the port to IPromagDataParser
 * and pushes the result with no duplicate filtering. Dispose undoes this setup.
 */
using DeviceIntegrator.Devices.CardReader.Promag;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using Microsoft.AspNetCore.SignalR;
using System;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using ILogger = NLog.ILogger;

namespace DeviceIntegrator.Devices.CardReader.Promag;


[Device(DeviceKind.CardReader, "PromagReader", "Promag RFID reader", typeof(ICardReaderSettings), typeof(IPromagSettings))]
public class PromagReader : BaseCardReader
{
    private static readonly ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly ISerialPortFactory _serialPortFactory;
    private readonly ISerialPortMonitor _serialPortMonitor;
    private readonly IPromagSettings _settings;
    private readonly IPromagDataParser _promagDataParser;

    private ISerialPort _serialPort;

    public PromagReader(IHubContext hubContext, 
                        ISerialPortFactory serialPortFactory, 
                        ISerialPortMonitor serialPortMonitor,
                        IPromagSettings settings,
                        IPromagDataParser promagDataParser) 
                        : base(hubContext)
    {
        _serialPortFactory = serialPortFactory;
        _serialPortMonitor = serialPortMonitor;
        _settings = settings;
        _promagDataParser = promagDataParser;
    }

    public override bool Initialize()
    {
        Logger.Info("Initializig PROMAG card reader...");
        try
        {
            Logger.Info("Openning COM port {PortNumber} with baud rate {BaudRate}", _settings.ComPort, _settings.BaudRate);
            // The port name is "COM" plus the configured number, so ComPort 3 opens "COM3".
            _serialPort = _serialPortFactory.CreatePort($"COM{_settings.ComPort}", _settings.BaudRate, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            // The handler is attached before Open, so data that arrives as soon as the port opens
            // is delivered.
            _serialPort.DataReceived += SerialPort_DataReceived;
            _serialPort.Open();
            _serialPortMonitor.StartMonitoring(_serialPort);
            Logger.Info("COM port opened {PortNumber}.", _settings.ComPort);
            return true;
        }
        catch (Exception x)
        {
            // A failure in any step is logged and reported as false, and _serialPort may already
            // be set at that point.
            Logger.Error(x, "Cannot communicate on COM port: {PortNumber}", _settings.ComPort);
            return false;
        }
    }

    public override void Dispose()
    {
        // Teardown stops monitoring, detaches the handler, then closes and drops the port. Each
        // step tolerates a port that was never created.
        _serialPortMonitor?.Dispose();
        if (_serialPort is not null)
        {
            _serialPort.DataReceived -= SerialPort_DataReceived;
        }

        _serialPort?.TryClose();
        _serialPort = null;
    }
    
    public override void Push(object data)    
    {
        using (LoggingManager.SetActionScope("Broadcast"))
        {
            try
            {
                // Card data is sent as an object with Data and an empty Guid. A null data throws
                // here and is only logged.
                var pushData = new { Data = data.ToString(), Guid = string.Empty};
                // SendAsync is not awaited, so the catch sees only errors raised before its task
                // returns, and the info log does not mean delivery completed.
                _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, pushData);
                Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", pushData.Dump());
            }
            catch (Exception x)
            {
                Logger.Error(x, "Failed to broadcast {0}", data?.Dump());
            }
        }
    }

    private void SerialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
    {
        using (LoggingManager.SetActionScope("DataReceived"))
        {
            Logger.Debug("Card number received");
            try
            {
                // Read and parse exceptions are caught below and logged, so one bad frame does not
                // propagate out of the event handler.
                var data = _promagDataParser.ReadCardNumber(_serialPort);

                using (LoggingManager.SetActionScope($"ReadCard::{data}"))
                {
                    Push(data);
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, "An error occurred");
            }
        }
    }
}
