/*
 * Declares the terminal's address and merchant identifiers as configuration keys under the core
 * terminal prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore
{
    /// <summary>
    /// Settings for a Moneris Core terminal, read from the device configuration; all four values are entered by
    /// hand.
    /// </summary>
    [Settings("Terminal.Moneris.Core.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IMonerisCoreSettings
    {
        /// <summary>
        /// Address is an IP-typed key holding both host and port in one string, as its display name
        /// states, and it defaults to empty.
        /// </summary>
        [DeviceKey("", ConfigValueType.IP, IsManualSetting = true, DisplayName = "Terminal's address (IP and port)")]
        string Address { get; }

        /// <summary>
        /// MerchantCode, TerminalId and ConfigurationCode are Text keys, each with an empty
        /// default.
        /// </summary>
        [DeviceKey("", ConfigValueType.Text, DisplayName = "Merchant code", IsManualSetting = true)]
        string MerchantCode { get; }

        [DeviceKey("", ConfigValueType.Text, DisplayName = "Terminal ID", IsManualSetting = true)]
        string TerminalId { get; }

        [DeviceKey("", ConfigValueType.Text, DisplayName = "Configuration code", IsManualSetting = true)]
        string ConfigurationCode { get; }
    }
}
