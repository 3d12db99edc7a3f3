/*
 * Drives a Unicard reader on a serial port. Initialize opens the port from IUnicardReaderSettings,
 * hooks DataReceived and starts the port monitor. Each event is read and parsed by the first
 * injected strategy whose IsStrategyUsed matches UnicardMode, so that mode decides whether raw
 * bytes or lines are read. Blank results are dropped, and scans the duplicate detector flags are
 * not broadcast; the detector gets the injected clock and a one-second window. Dispose stops
 * monitoring, detaches the handler and closes the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using DeviceIntegrator.Devices.CardReader.Unicard.ParseDataStrategies;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.AspNetCore.SignalR;
using NLog;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Devices.CardReader.Unicard;

//DeviceAttribute służy do wyodrębnienia specyficznych informacji i szczegółów dla urządzeń
[Device(DeviceKind.CardReader, "UnicardReader", "UnicardReader", typeof(ICardReaderSettings), typeof(IUnicardReaderSettings))]
public sealed class UnicardReader : BaseCardReader
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// This value is used only by the detector and in the log line for an ignored repeat.
    /// </summary>
    private static readonly TimeSpan CardRescanTimeout = TimeSpan.FromSeconds(1); //czas pomiędzy odczytami kart. Celem jest brak ponownego registrowania tej samej karty (bez karty do urządzenia wraca idle)

    private readonly IUnicardReaderSettings _unicardReaderSettings;                             
    private readonly ISerialPortFactory _serialPortFactory;                                      
    /// <summary>
    /// Order matters: if two strategies accept the same mode, First uses the earlier one.
    /// </summary>
    private readonly IEnumerable<IUnicardDataParserStrategy> _parserStrategies;                  /*UnicardDataParserStrategies - parser strategies to różne sposoby odczytu danych z czytnika. Tu akurat wybór zależy od konfiguracji UnicardMode*/
    private readonly ISerialPortMonitor _serialPortMonitor;
    private ISerialPort _serialPort;
    private readonly DuplicatedCardScanDetector _duplicatedCardScanDetector;


    public UnicardReader(IUnicardReaderSettings unicardReaderSettings,
                         ISerialPortFactory serialPortFactory, 
                         ITime time,
                         IHubContext hubContext,
                         IEnumerable<IUnicardDataParserStrategy> parserStrategies,
                         ISerialPortMonitor serialPortMonitor)
                         : base(hubContext)
    { 
        _unicardReaderSettings = unicardReaderSettings;
        _serialPortFactory = serialPortFactory;
        _parserStrategies = parserStrategies;
        _serialPortMonitor = serialPortMonitor;
        // The detector is built once per reader, so its state spans all events for this port.
        _duplicatedCardScanDetector = new(time, CardRescanTimeout);
    }

    /// <summary>
    /// Each access returns a new DummyEndDateSynchronizer instance.
    /// </summary>
    public IEndDateSynchronizer EndDateSynchronizer => new DummyEndDateSynchronizer();

    public override bool Initialize()                                                                /*W tej metodzie tworzone jest nowe połączenie portu czytnika -> jest i otwierany oraz jego eventy są monitorowane (event dotyczy tego kiedy rejestrowany jest nowy tag karty <- dane przyszły z serial port)*/
    {
            Logger.Info("Initialization.");
            try
            {
                Logger.Info("Openning COM port {PortNumber}" +
                            " (baud rate: {BaudRate}," +
                            " mode: {UnicardMode}," +
                            " length: {UnicardLength}," +
                            " length decoded: {UnicardLengthDecoded}).",
                            _unicardReaderSettings.UnicardPortNumber,
                            _unicardReaderSettings.UnicardBaudRate,
                            _unicardReaderSettings.UnicardMode,
                            _unicardReaderSettings.UnicardLength,
                            _unicardReaderSettings.UnicardLengthDecoded);
                // Only the port name and baud rate are passed. For UnicardPortNumber 4 the name is
                // "COM4".
                _serialPort = _serialPortFactory.CreatePort($"COM{_unicardReaderSettings.UnicardPortNumber}", _unicardReaderSettings.UnicardBaudRate);

                // The handler is attached before Open, and monitoring starts only once the port is
                // open.
                _serialPort.DataReceived += SerialPort_DataReceived;
                _serialPort.Open();
                _serialPortMonitor.StartMonitoring(_serialPort);
                Logger.Info("COM port opened {PortNumber}.", _unicardReaderSettings.UnicardPortNumber);
                return true;
            }
            catch (Exception x)
            {
                Logger.Error(x, "Cannot communicate on COM port: {PortNumber}", _unicardReaderSettings.UnicardPortNumber);
                // A failure at any step returns false and may leave _serialPort created but not
                // open or not monitored.
                return false;
            }
        }
    

    public override void Dispose()                                                  /*Metoda Dispose jako, że implementuje interface IDisposable odpowiada za zwalnianie zasobów*/
    {
        // Each step tolerates a reader whose Initialize never set the port. The field is cleared,
        // so a second call leaves the port alone.
        _serialPortMonitor?.Dispose();
        if (_serialPort is not null)
        {
            _serialPort.DataReceived -= SerialPort_DataReceived;
        }

        _serialPort?.TryClose();
        _serialPort = null;
    }

    //Dane z karty są wysyłane do serwera via signalR
    public override void Push(object data)
    {
        using (LoggingManager.SetActionScope("Broadcast"))
        {
            try
            {
                var pushData = new { Data = data.ToString(), Guid = string.Empty };
                // SendAsync's task is not awaited, so the catch sees only errors thrown before it
                // returns, and the log line does not confirm delivery.
                _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, pushData);
                Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", pushData.Dump());
            }
            catch (Exception x)
            {
                Logger.Error(x, "Failed to broadcast {0}", data?.Dump());
            }
        }
    }
    




    private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)             //ZDARZENIE JEŻELI PRZYJDĄ DANE
    {
        using (LoggingManager.SetActionScope("DataReceived"))
        {
            Logger.Debug("Card number received");
            try
            {
                // The strategy is chosen anew for each event. If none matches UnicardMode, First
                // throws InvalidOperationException, which is logged below, and nothing is pushed.
                // The chosen strategy reads from the port itself, so it decides how much input is
                // consumed.
                string data = _parserStrategies                                                    //Tutaj odczytywane i parsowane są dane według strategii wybranej przez UnicardMode
                    .First(x => x.IsStrategyUsed(_unicardReaderSettings.UnicardMode))
                    .ParseData(_serialPort);

                // An empty or whitespace result is dropped here without reaching the duplicate
                // detector.
                if (string.IsNullOrWhiteSpace(data))
                {
                    return;
                }

                // Trimming comes before the detector and the push, so both get the number without
                // surrounding whitespace.
                data = data.Trim();

                using (LoggingManager.SetActionScope($"ReadCard::{data}"))
                {

                    // A scan the detector flags is only logged at debug level and never pushed.
                    if (_duplicatedCardScanDetector.IsDuplicatedCardScan(data))
                    {
                        Logger.Debug("Same card scan ({Data}) in less ten {Seconds}sek, ignoring.", data, CardRescanTimeout.TotalSeconds);
                        return;
                    }
                    Push(data);
                }
            }
            catch (Exception x)
            {
                // All read, parse and push errors end here, so the handler never throws back into
                // the port's event.
                Logger.Error(x, "An error occurred");
            }
        }
    }
}
