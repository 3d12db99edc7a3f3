/*
 * Selects the locker manager under LockerManager.; this is not set by hand.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.Lockers;

[Settings("LockerManager.", kind: DeviceKind.LockerManager)]
public interface ILockerManagerSettings
{
    /// <summary>
    /// Linked by RenameDeviceKey to ILockerManager, the interface name; the default is
    /// DefaultLockerManager.
    /// </summary>
    [RenameDeviceKey("ILockerManager")]
    [DeviceKey(defaultValue: "DefaultLockerManager", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Locker Manager Selected")]
    string ILockerManagerSelected { get; }
}
