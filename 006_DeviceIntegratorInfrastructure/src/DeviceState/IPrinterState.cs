/*
 * Checks whether a named printer is connected. The printer name comes from app settings under the
 * "PrinterState." prefix, tagged DeviceKind.ReceiptPrinter.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;
using System.ComponentModel;
using DeviceIntegrator.Infrastructure.Configuration;

namespace DeviceIntegrator.Infrastructure.DeviceState
{
    public interface IPrinterState
    {
        bool IsConnected(string name);
    }

    [Settings("PrinterState.", ConfigurationSource.AppSettings, DeviceKind.ReceiptPrinter)]
    public interface IPrinterStateAppSettings
    {
        /// <summary>
        /// The default matches the interface name paired with SelectedPrinter in
        /// ISelectedDevicesSettings.
        /// </summary>
        [DefaultValue("IReceiptPrinter")]
        string Name { get; }
    }
}
