/*
 * Declares the receipt printer factory's settings, read through the configuration provider for the
 * ReceiptPrinter device kind.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using SignalRHost.ReceiptPrinter.Handlers;

namespace SignalRHost.ReceiptPrinter.Factories;

[Settings("ReceiptPrinterFactory", ConfigurationSource.ConfigurationProvider, Quaratro.Common.Devices.DeviceKind.ReceiptPrinter)]
public interface IConfiguredPrinterSettings
{
    /// <summary>
    /// RenameDeviceKey maps this to the IReceiptPrinter key, and DeviceKey declares it as Text with
    /// the value VirtualPrinter.
    /// </summary>
    [RenameDeviceKey("IReceiptPrinter")]
    [DeviceKey("VirtualPrinter", DeviceConfig.ConfigValueType.Text)]
    string SelectedPrinter { get; }

    [RenameDeviceKey("NonFiscalReceiptPrinter.IsAvailable")]
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean)]
    bool IsNonFiscalReceiptPrinterAvailable { get; }

    /// <summary>
    /// A separate key from the general availability flag, using the .Receipt suffix; both are
    /// declared Boolean with the value false.
    /// </summary>
    [RenameDeviceKey("NonFiscalReceiptPrinter.IsAvailable.Receipt")]
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean)]
    bool IsNonFiscalReceiptPrinterAvailableForReceipt { get; }
}
