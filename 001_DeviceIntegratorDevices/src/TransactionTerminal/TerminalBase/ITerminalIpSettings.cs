/*
 * Terminal IP address setting, read under the "TerminalIp." prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

[Settings("TerminalIp.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface ITerminalIpSettings
{
    /// <summary>
    /// This key is IP-typed and manual, is tagged with RenameDeviceKey
    /// "CreditCardTerminalIpAddress", and has an empty first DeviceKey argument.
    /// </summary>
    [RenameDeviceKey("CreditCardTerminalIpAddress")]
    [DeviceKey("", DeviceConfig.ConfigValueType.IP,
        IsManualSetting = true, DisplayName = "Terminal IP Address")]
    string IPAddress { get; }
}
