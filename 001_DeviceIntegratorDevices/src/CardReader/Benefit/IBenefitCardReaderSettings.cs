/*
 * Settings for the benefit card reader, read through the configuration provider under
 * "CardReader.BenefitReader." for device kind BenefitCardReader. SelectedBenefitCardReader is the
 * only entry here that is not marked manual, and it has no display name. ComPort is an integer
 * with the value text "0". UseFixedPort is a separate boolean flag with the value text "false".
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Benefit;

[Settings("CardReader.BenefitReader.", ConfigurationSource.ConfigurationProvider, DeviceKind.BenefitCardReader)]
public interface IBenefitCardReaderSettings
{
    [RenameDeviceKey("IBenefitCardReader")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = false)]
    string SelectedBenefitCardReader { get; }

    [RenameDeviceKey("BenefitReader COM Port Number")]
    [DeviceKey("0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "BenefitReader COM Port Number")]
    int ComPort { get; }

    [RenameDeviceKey("BenefitReader use fixed port")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "BenefitReader use fixed port")]
    bool UseFixedPort { get; }
}
