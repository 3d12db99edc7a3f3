using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using ESC_POS_USB_NET.Printer;

namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

/// <summary>
/// Reads the printer name under the full settings key from the device configuration.
/// </summary>
[Dependency]
public sealed class PrinterSelector : IPrinterSelector
{
    private const string CodePage = "UTF-8";
    private readonly IConfigurationCache _configurationCache;

    public PrinterSelector(IConfigurationCache configurationCache)
    {
        _configurationCache = configurationCache;
    }

    public Printer Current(string settingsPrinterName)
    {
        // A missing entry yields an empty printer name rather than an exception.
        var printerName = _configurationCache.GetValueOrDefault(settingsPrinterName, string.Empty,
            DeviceConfig.ConfigValueType.SystemPrinter, null).Value;
        // A new Printer is made on every call, so buffered text never carries over between
        // documents.
        return new Printer(printerName, CodePage);
    }
}
