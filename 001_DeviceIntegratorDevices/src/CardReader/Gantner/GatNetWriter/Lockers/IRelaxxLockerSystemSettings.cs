/*
 * Hand-set network settings for the Relaxx locker system, stored as card reader settings under the
 * GAT. prefix, with defaults given as text.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers;

[Settings("GAT.", kind: DeviceKind.CardReader)]
public interface IRelaxxLockerSystemSettings
{
    /// <summary>
    /// The default is empty text; like the port, this is tied to GAT.IsOnline through DependsOnKey.
    /// </summary>
    [DeviceKey(defaultValue: "", ConfigValueType.IP, DependsOnKey = "GAT.IsOnline", IsManualSetting = true, DisplayName = "Relaxx Ip Address")]
    string RelaxxIpAddress { get; }

    /// <summary>
    /// The default of 0 is held as text and read as an integer.
    /// </summary>
    [DeviceKey(defaultValue: "0", ConfigValueType.Integer, DependsOnKey = "GAT.IsOnline", IsManualSetting = true, DisplayName = "Relaxx Port")]
    int RelaxxPort { get; }
}
