/*
 * Reports the BelveNixFiles feature as present exactly when the receipt printer settings have
 * FileSave turned on, reading that setting again on each CheckFeature call.
 */
namespace SignalRHost.Configuration.FeatureChecker;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.FeatureFind;
using DeviceIntegrator.Devices.ReceiptPrinter;

[Dependency]
public sealed class BelveNixAdditionalFilesChecker : IFeatureChecker
{
    private readonly IReceiptPrinterSettings _receiptPrinterSettings;

    public BelveNixAdditionalFilesChecker(IReceiptPrinterSettings receiptPrinterSettings)
    {
        _receiptPrinterSettings = receiptPrinterSettings;
    }

    public (Feature Feature, bool Exists) CheckFeature()
    {
        var isEnabled = _receiptPrinterSettings.FileSave;
        return (Feature.BelveNixFiles, isEnabled);
    }
}
