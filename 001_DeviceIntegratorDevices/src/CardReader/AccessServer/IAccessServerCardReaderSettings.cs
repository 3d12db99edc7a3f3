/*
 * Settings for the access server card reader, read through the configuration provider under
 * "CardReader.AccessServerCardReader." for device kind CardReader. The enable flag has the value
 * text "false". AccessServerIp holds host:port text and shares its renamed key "CARD reader FID"
 * with the Fid setting of the Gantner card reader.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.AccessServer;

[Settings("CardReader.AccessServerCardReader.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface IAccessServerCardReaderSettings
{
    [RenameDeviceKey("AccessServer CardReader Available")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "AccessServer CardReader Available")]
    bool AccessServerAsCardReaderEnabled { get; }

    [RenameDeviceKey("CARD reader FID")]
    [DeviceKey("127.0.0.1:0", ConfigValueType.Text, IsManualSetting = true, DisplayName = "CARD reader FID")]
    string AccessServerIp { get; }
}
