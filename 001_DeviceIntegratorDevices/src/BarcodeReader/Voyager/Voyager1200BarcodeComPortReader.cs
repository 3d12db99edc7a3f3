/*
 * Concrete serial barcode reader, registered as a BarcodeComReader device that needs both the
 * general and the COM barcode settings. It adds no behaviour of its own. Its constructor takes the
 * dependencies in a different order from BarcodeComPortReader and forwards them in the base's
 * order. Port lookup in the base then uses this type's metadata.
 */
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.SerialPort;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.AspNetCore.SignalR;
using NLog;

namespace DeviceIntegrator.Devices.BarcodeReader.Voyager
{
    [Device(DeviceKind.BarcodeComReader, "Voyager1200BarcodeComPortReader", "Voyager",
        typeof(IBarcodeReaderSettings), typeof(IComBarcodeReaderSettings))]
    public class Voyager1200BarcodeComPortReader : BarcodeComPortReader
    {
        public Voyager1200BarcodeComPortReader(IHubContext hubContext, ITime time, IBarcodeReaderSettings barcodeReaderSettings, IComPortInfoProvider comPortInfoProvider, IComBarcodeReaderSettings barcodeComReaderSettings, IDeviceMetadataProvider deviceMetadataProvider, ISerialPortFactory portFactory, ISerialPortMonitor serialPortMonitor)
            : base(hubContext, time, barcodeReaderSettings, comPortInfoProvider, deviceMetadataProvider, portFactory, barcodeComReaderSettings, serialPortMonitor)
        {

        }
    }
}
