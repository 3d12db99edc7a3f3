using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using ESC_POS_USB_NET.Printer;
using Microsoft.Extensions.Configuration;

namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

/// <summary>
/// Reads the printer name under the full settings key, from the device configuration first and
/// then from the application settings, as terminal settings come from either.
/// </summary>
[Dependency]
public sealed class PrinterSelector : IPrinterSelector
{
    private const string CodePage = "UTF-8";
    private readonly IConfigurationCache _configurationCache;
    private readonly IConfiguration _configuration;

    public PrinterSelector(IConfigurationCache configurationCache, IConfiguration configuration)
    {
        _configurationCache = configurationCache;
        _configuration = configuration;
    }

    public Printer Current(string settingsPrinterName)
    {
        var printerName = _configurationCache.GetDevicesConfigs()?.FirstOrDefault(x => x.Key == settingsPrinterName)?.Value
                          ?? _configuration[settingsPrinterName];
        return new Printer(printerName, CodePage);
    }
}
