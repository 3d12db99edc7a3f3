/*
 * Selects the locker protocol under LockerProtocol.; this is not set by hand.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol;

[Settings("LockerProtocol.", kind: DeviceKind.LockerManager)]
public interface ILockerProtocolSettings
{
    /// <summary>
    /// Linked by RenameDeviceKey to ILockerProtocol, the interface name; the default is empty text.
    /// </summary>
    [RenameDeviceKey("ILockerProtocol")]
    [DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false)]
    string SelectedLockerProtocol { get; }
}
