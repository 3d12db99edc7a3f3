/*
 * Declares the host address and printer name as manual configuration keys for this terminal.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi
{
    /// <summary>
    /// Settings for a Nets Baxi terminal, read from the device configuration.
    /// </summary>
    [Settings("Terminal.Nets.Baxi.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IBaxiNetsTerminalSettings
    {
        /// <summary>
        /// The host address is an IP-typed key with a fixed non-empty default, unlike the printer
        /// key.
        /// </summary>
        [DeviceKey("91.102.24.111", ConfigValueType.IP, IsManualSetting = true, DisplayName = "Host ip address")]
        string HostIpAddress { get; }

        /// <summary>
        /// PrinterName uses the SystemPrinter value type and defaults to an empty string.
        /// </summary>
        [DeviceKey("", ConfigValueType.SystemPrinter, IsManualSetting = true, DisplayName = "Printer name")]
        string PrinterName { get; }
    }
}
