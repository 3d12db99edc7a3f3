/*
 * Hand-set network endpoint of the PocketKey reader under the CardReader.PocketKeyReader. prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.PocketKey;

[Settings("CardReader.PocketKeyReader.", kind: DeviceKind.CardReader)]
public interface IPocketKeyReaderSettings
{
    /// <summary>
    /// RenameDeviceKey links this to PocketKeyIpAddress; the default points at the local machine.
    /// </summary>
    [RenameDeviceKey("PocketKeyIpAddress")]
    [DeviceKey(defaultValue: "127.0.0.1", ConfigValueType.IP, IsManualSetting = true)]
    string IPAddress { get; }

    /// <summary>
    /// Linked to PocketKeyPort; the default 8080 is given as text and read as an integer.
    /// </summary>
    [RenameDeviceKey("PocketKeyPort")]
    [DeviceKey(defaultValue: "8080", ConfigValueType.Integer, IsManualSetting = true)]
    int Port { get; }
}
