/*
 * Chooses the receipt printer and whether a non-fiscal printer is available, read under the
 * ReceiptPrinterFactory prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

[Settings("ReceiptPrinterFactory", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IConfiguredPrinterSettings
{
    /// <summary>
    /// Defaults to VirtualPosnetThermal. nameof sets the alternate key to the interface name
    /// IReceiptPrinter.
    /// </summary>
    [DeviceKey("VirtualPosnetThermal", DeviceConfig.ConfigValueType.Text)]
    [RenameDeviceKey(nameof(IReceiptPrinter))]
    string SelectedPrinter { get; }
    
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean)]
    [RenameDeviceKey("NonFiscalReceiptPrinter.IsAvailable")]
    bool IsNonFiscalReceiptPrinterAvailable { get; }

    /// <summary>
    /// Availability for receipts is a separate flag from IsNonFiscalReceiptPrinterAvailable, and
    /// both default to false.
    /// </summary>
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean)]
    [RenameDeviceKey("NonFiscalReceiptPrinter.IsAvailable.Receipt")]
    bool IsNonFiscalReceiptPrinterAvailableForReceipt { get; }
}
