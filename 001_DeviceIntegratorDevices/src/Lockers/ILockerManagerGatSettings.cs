/*
 * Hand-set GAT locker manager link under ILockerManager.GAT.: one address string and two frame
 * markers, all held as text.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.Lockers;

[Settings("ILockerManager.GAT.", kind: DeviceKind.LockerManager)]
public interface ILockerManagerGatSettings
{
    /// <summary>
    /// Host and port share one text value; the default ends in port 8236.
    /// </summary>
    [DeviceKey(defaultValue: "127.0.0.1:8236", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Locker Manager GAT Address")]
    string Address { get; }

    /// <summary>
    /// Held as text; "02" and "03" give the same number whether they are read as hex or as decimal.
    /// </summary>
    [DeviceKey(defaultValue: "02", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Locker Manager GAT Start Frame")]
    string StartFrame { get; }

    [DeviceKey(defaultValue: "03", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Locker Manager GAT End Frame")]
    string EndFrame { get; }
}
