/*
 * Declares the port, baud rate and print flag for the Geidea COM terminal, read from the
 * configuration provider under the "Terminal.Geidea." prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea
{
    [Settings("Terminal.Geidea.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IGeideaComTerminalSettings
    {
        /// <summary>
        /// Port and baud rate are manual settings, carrying "0" and "38400" in their DeviceKey
        /// attributes.
        /// </summary>
        [DeviceKey("0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Port")]
        int Port { get; }
        
        [DeviceKey("38400", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Baud rate")]
        int BaudRate { get; }
        
        /// <summary>
        /// PrintOnTerminal carries "true" and, unlike port and baud rate, is not a manual setting.
        /// </summary>
        [DeviceKey("true", ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "Print on terminal")]
        bool PrintOnTerminal { get; }
    }
}
