/*
 * Settings for the EvoLegic reader, read under "CardReader.EvoLegic.". ComPort is a manual integer
 * setting with the value text "4" and no RenameDeviceKey attribute.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.EvoLegic;

[Settings("CardReader.EvoLegic.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface IEvoLegicReaderSettings
{
    [DeviceKey("4", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "COM port number")]
    int ComPort { get; }
}
