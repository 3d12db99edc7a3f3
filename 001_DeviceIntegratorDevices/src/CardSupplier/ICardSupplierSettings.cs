/*
 * Selects the card supplier and its card number format under CardSupplier.; the selector is not a
 * manual setting.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardSupplier;

[Settings("CardSupplier.", kind: DeviceKind.CardSupplier)]
public interface ICardSupplierSettings
{
    /// <summary>
    /// RenameDeviceKey links this to ICardSupplier, the interface name; the default is
    /// DispenserCardSupplier.
    /// </summary>
    [RenameDeviceKey("ICardSupplier")]
    [DeviceKey(defaultValue: "DispenserCardSupplier", ConfigValueType.Text, IsManualSetting = false)]
    string SelectedCardSupplier { get; }

    /// <summary>
    /// The default "Decimal" names a member of this namespace's CardNumberFormat.
    /// </summary>
    [DeviceKey(defaultValue: "Decimal", ConfigValueType.CardNumberFormat, IsManualSetting = true, DisplayName = "Card number format")]
    CardNumberFormat CardNumberFormat { get; }
}
