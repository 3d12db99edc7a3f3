/*
 * Declares the general receipt printer settings under the ReceiptPrinter. prefix, none of them
 * marked manual.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

[Settings("ReceiptPrinter.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
public interface IReceiptPrinterSettings
{
    /// <summary>
    /// Has the same default and alternate key as IConfiguredPrinterSettings.SelectedPrinter, but
    /// under a different prefix.
    /// </summary>
    [DeviceKey("VirtualPosnetThermal", DeviceConfig.ConfigValueType.Text, IsManualSetting = false)]
    [RenameDeviceKey(nameof(IReceiptPrinter))]
    string SelectedPrinter { get; }

    /// <summary>
    /// Defaults to false and has no alternate key.
    /// </summary>
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = false)]
    bool ProcessRefundWhenNotSupportedByPrinter { get; }

    /// <summary>
    /// FileSave and ReceiptFilePath have alternate keys under ReceiptPrint., and the file path
    /// defaults to empty.
    /// </summary>
    [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = false)]
    [RenameDeviceKey("ReceiptPrint.FileSave")]
    bool FileSave { get; }

    [DeviceKey("", DeviceConfig.ConfigValueType.Text, IsManualSetting = false)]
    [RenameDeviceKey("ReceiptPrint.ReceiptFilePath")]
    string ReceiptFilePath { get; }
}
