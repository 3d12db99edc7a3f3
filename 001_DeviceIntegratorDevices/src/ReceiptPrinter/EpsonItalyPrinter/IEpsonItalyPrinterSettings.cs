/*
 * Declares the local port setting, read from the configuration provider under the
 * ReceiptPrinter.EpsonItaly. prefix.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter
{
    [Settings("ReceiptPrinter.EpsonItaly.", ConfigurationSource.ConfigurationProvider)]
    public interface IEpsonItalyPrinterSettings
    {
        /// <summary>
        /// Stored as an integer that defaults to 5618, flagged as a manual setting with the display
        /// name Localhost port.
        /// </summary>
        [DeviceKey(defaultValue: "5618", valueType: ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Localhost port")]
        public int LocalHostPort { get; }
    }
}
