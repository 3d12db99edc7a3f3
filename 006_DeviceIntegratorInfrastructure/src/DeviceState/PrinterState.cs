/*
 * Reports whether a given printer name matches the one stored in the configuration cache as a text
 * value, looked up with the Name from the printer-state app settings.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Infrastructure.DeviceState
{
    [Dependency]
    public class PrinterState : IPrinterState
    {
        private readonly IConfigurationCache _configurationCache;
        private readonly IPrinterStateAppSettings _printerStateAppSettings;

        public PrinterState(IConfigurationCache configurationCache, 
            IPrinterStateAppSettings printerStateAppSettings)
        {
            _configurationCache = configurationCache;
            _printerStateAppSettings = printerStateAppSettings;
        }
        
        public bool IsConnected(string name)
        {
            var printer = _configurationCache.GetValueOrDefault(_printerStateAppSettings.Name, "PosnetThermalPrinter", DeviceConfig.ConfigValueType.Text, null);
            // A missing value gives false; otherwise the comparison is ordinal and case-sensitive,
            // so "Printer" against "printer" is false.
            return printer != null && name == printer.Value;
        }
    }
}
