using System;
using System.IO.Ports;
using System.Threading;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.SerialPort;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.AspNetCore.SignalR;
using NLog;

namespace DeviceIntegrator.Devices.BarcodeReader
{
    public abstract class BarcodeComPortReader : IPushDevice, IBarcodeReader
    {
        private readonly IHubContext _hubContext;
        private readonly ITime _time;
        private readonly IBarcodeReaderSettings _barcodeReaderSettings;
        private readonly IComPortInfoProvider _comPortInfoProvider;
        private readonly IDeviceMetadataProvider _deviceMetadataProvider;
        private readonly IComBarcodeReaderSettings _barcodeComReaderSettings;
        private readonly ISerialPortFactory _portFactory;
        private readonly ISerialPortMonitor _serialPortMonitor;
        private ISerialPort _serialPort;
        private DateTime _lastScanTime;
        private string _lastScannedBarcode;
        private string _comPortDataBuffer = string.Empty;
        private readonly object _comPortDataReceivedLock = new object();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        protected BarcodeComPortReader(IHubContext hubContext, ITime time, IBarcodeReaderSettings barcodeReaderSettings, IComPortInfoProvider comPortInfoProvider, IDeviceMetadataProvider deviceMetadataProvider, ISerialPortFactory portFactory, IComBarcodeReaderSettings barcodeComReaderSettings, ISerialPortMonitor serialPortMonitor)
        {
            _hubContext = hubContext;
            _time = time;
            _barcodeReaderSettings = barcodeReaderSettings;
            _comPortInfoProvider = comPortInfoProvider;
            _deviceMetadataProvider = deviceMetadataProvider;
            _portFactory = portFactory;
            _barcodeComReaderSettings = barcodeComReaderSettings;
            _serialPortMonitor = serialPortMonitor;
        }
        public bool Initialize()
        {
            Logger.Info("Device initialization with configuration: {0}", _barcodeComReaderSettings.DumpInterface());

            var comPortBarcodeDeviceMetadata = _deviceMetadataProvider.GetMetadataFor(this.GetType());
            var comPortInfo = _comPortInfoProvider.GetInfoForDevice(comPortBarcodeDeviceMetadata, _barcodeComReaderSettings.BarcodeCOMPortNumber, _barcodeComReaderSettings.BarcodeUseFixedPort);
            if (comPortInfo == null)
            {
                Logger.Info("COM portInfo is missing. Cannot initialize barcode scanner (DeviceMetadata: {0})", comPortBarcodeDeviceMetadata.Dump());
                return false;
            }
            try
            {
                Logger.Info("Configuring barcode scanner on port {0}", comPortInfo.Name);
                _serialPort = _portFactory.CreatePort(_comPortInfoProvider.GetSerialPortFromName(comPortInfo), _barcodeComReaderSettings.BarcodeCOMBaudRate);
                _serialPort.DataReceived += SerialPort_DataReceived;

                Logger.Debug("Opening barcode scanner on port {0}", _serialPort.Dump());
                _serialPort.Open();
                Logger.Info("Barcode scanner on port {0} opened.", comPortInfo.Name);
                _serialPortMonitor.StartMonitoring(_serialPort);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot communicate with barcode scanner on port: {0}", comPortInfo.Name);
                return false;
            }
        }
        public void Dispose()
        {
            Logger.Debug("Disposeing barcode COM port reader...");
            try
            {
                _serialPortMonitor?.Dispose();
                if (_serialPort != null)
                {
                    _serialPort.DataReceived -= SerialPort_DataReceived;
                }
                _serialPort?.TryClose();
                _serialPort = null;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to dispose");
            }
        }
        public void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    var cardNumberResult = new { barcode= data.ToString() };
                    _hubContext.Clients.All.SendAsync("sendBarcodeScan", cardNumberResult);
                    Logger.Info("Broadcasted barcode scan to all subscribed consumers: {0}", cardNumberResult.Dump());

                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to broadcast {0}", data?.Dump());
                }
            }
        }
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            using (LoggingManager.SetActionScope("DataReceived"))
            {
                try
                {
                    string comPortData;
                    if (!TryReadPortData(out comPortData))
                    {
                        return;
                    }
                    var receivedTrimmed = comPortData.TrimControlCharacters();
                    using (LoggingManager.SetActionScope("Barcode::" + receivedTrimmed))
                    {
                        if ((_time.NowUtc() - _lastScanTime).TotalMilliseconds < 200 && _lastScannedBarcode == receivedTrimmed)
                        {
                            Logger.Debug("Same barcode scanned ({0}) in less ten 200ms, ignoring.", receivedTrimmed);
                            return;
                        }

                        Logger.Info("Barcode '{0}' scanned", receivedTrimmed);
                        _lastScanTime = _time.NowUtc();
                        _lastScannedBarcode = receivedTrimmed;
                        Push(receivedTrimmed);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to process received COM port data");
                }
            }
        }
        private bool TryReadPortData(out string comPortData)
        {
            lock (_comPortDataReceivedLock)
            {
                Thread.Sleep(100);
                _comPortDataBuffer += _serialPort.ReadExisting();
                Logger.Debug("Some data received.");
                if (!_comPortDataBuffer.EndsWith("\r\n") && !_comPortDataBuffer.EndsWith("\r") && !_comPortDataBuffer.EndsWith("\n"))
                {
                    Logger.Debug("Barcode data without EOL received ({0}). Cannot process scan, waiting for more data.", _comPortDataBuffer);
                    comPortData = null;
                    return false;
                }
                comPortData = _comPortDataBuffer.Replace("\r", string.Empty).Replace("\n", string.Empty);
                _comPortDataBuffer = string.Empty;
                return true;
            }
        }
    }
    [Device(DeviceKind.BarcodeComReader, "VirtualBarcodeComPortReader", "Virtual Barcode Com Port Reader", typeof(IBarcodeReaderSettings))]
    public class VirtualBarcodeComPortReader : IBarcodeReader, IVirtualDevice
    {
        private readonly IHubContext _hubContext;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public VirtualBarcodeComPortReader(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }

        public bool Initialize()
        {
            return true;
        }
        public void Dispose()
        {
        }

        public object DoAction(params object[] args)
        {
            var cardNumberResult = new {barcode= args[0].ToString()};
            _hubContext.Clients.All.SendAsync("sendBarcodeScan", cardNumberResult);
            return null;
        }
    }
}
