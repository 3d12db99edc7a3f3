/*
 * Holds the selected card reader under "CardReader." for device kind CardReader. It is a
 * non-manual text entry with RenameDeviceKey "ICardReader" and no display name.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader;

[Settings("CardReader.", ConfigurationSource.ConfigurationProvider, DeviceKind.CardReader)]
public interface ICardReaderSettings
{
    [RenameDeviceKey("ICardReader")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = false)]
    string SelectedCardReader { get; }
}
