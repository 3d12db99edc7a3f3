/*
 * Holds the port and baud rate settings for the FP550 printer, under the DatecsFP550Printer.
 * prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

[Settings("DatecsFP550Printer.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IDatecsFP550PrinterSettings
{
    /// <summary>
    /// The port number defaults to 1, with receiptPort as its alternate key.
    /// </summary>
    [DeviceKey("1", DeviceConfig.ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Printer Port")]
    [RenameDeviceKey("receiptPort")]
    int Port { get; }
    
    /// <summary>
    /// The baud rate defaults to 115200, with receiptBaudRate as its alternate key.
    /// </summary>
    [DeviceKey("115200", DeviceConfig.ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Printer Baud Rate")]
    [RenameDeviceKey("receiptBaudRate")]
    int BaudRate { get; }
}
