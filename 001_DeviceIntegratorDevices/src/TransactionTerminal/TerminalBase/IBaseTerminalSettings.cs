/*
 * Holds the common ImplementationProvider terminal setting, read from the configuration provider
 * under the "Terminal." prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

[Settings("Terminal.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface IBaseTerminalSettings
{
    /// <summary>
    /// Carries "VirtualTransactionTerminal" as its first DeviceKey argument, is tagged with
    /// RenameDeviceKey "IElavonTerminalIpProvider", and is not a manual setting.
    /// </summary>
    [RenameDeviceKey("IElavonTerminalIpProvider")]
    [DeviceKey("VirtualTransactionTerminal",
        DeviceConfig.ConfigValueType.Text, IsManualSetting = false)]
    string ImplementationProvider { get; }
}
