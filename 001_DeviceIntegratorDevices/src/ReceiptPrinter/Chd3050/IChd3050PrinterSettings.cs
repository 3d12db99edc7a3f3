/*
 * Declares the one manual setting for the Chd3050 printer, under the Chd3050Printer. prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd3050
{
    [Settings("Chd3050Printer.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
    public interface IChd3050PrinterSettings
    {
        /// <summary>
        /// Uses the same alternate key as IChdPrinterSettings.ExecPath, and defaults to empty.
        /// </summary>
        [DeviceKey("", DeviceConfig.ConfigValueType.Text, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Exec path")]
        string ExecPath { get; }
    }
}
