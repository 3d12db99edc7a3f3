/*
 * Declares two terminal settings: a text key that defaults to "VirtualTransactionTerminal" and is
 * not manual, and a manual IP-typed address key with an empty default; each carries a
 * RenameDeviceKey name.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    [Settings("Old.Terminal.", default, DeviceKind.TransactionTerminal)]
    public interface IBaseTransactionTerminalSettings
    {
        [DeviceKey(defaultValue: "VirtualTransactionTerminal", ConfigValueType.Text, IsManualSetting = false)]
        [RenameDeviceKey("IElavonTerminalIpProvider")]
        string SelectedImplementation { get; }

        [DeviceKey(defaultValue: "", ConfigValueType.IP, IsManualSetting = true, DisplayName = "Terminal's address (IP / serial)")]
        [RenameDeviceKey("CreditCardTerminalIpAddress")]
        string Address { get; }
    }
}
