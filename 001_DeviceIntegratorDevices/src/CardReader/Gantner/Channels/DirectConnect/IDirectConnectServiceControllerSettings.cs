/*
 * Settings for the DirectConnect service controller, read under the "DirectConnect." prefix and
 * marked CanBeDefaultedIfNoExternalSettings. Both entries are non-manual: the service name as
 * text, and WaitForStatusTimeout with the value text "5000".
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect;

[CanBeDefaultedIfNoExternalSettings]
[Settings("DirectConnect.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface IDirectConnectServiceControllerSettings
{
    [DeviceKey("GATDirect.Connect", ConfigValueType.Text, IsManualSetting = false)]
    string ServiceName { get; }

    [DeviceKey("5000", ConfigValueType.Integer, IsManualSetting = false)]
    int WaitForStatusTimeout { get; }
}
