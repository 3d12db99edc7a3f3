/*
 * Hand-set serial link and card number settings for the Promag reader under CardReader.Promag.
 * Each default is text that is read according to its ConfigValueType.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Promag;

[Settings("CardReader.Promag.", kind: DeviceKind.CardReader)]
public interface IPromagSettings
{
    [DeviceKey(defaultValue: "0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "COM port number")]
    int ComPort { get; }

    [DeviceKey(defaultValue: "19200", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Baud rate")]
    int BaudRate { get; }

    /// <summary>
    /// The default of 8 is held as text and read as an integer.
    /// </summary>
    [DeviceKey(defaultValue: "8", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Card number length")]
    int CardLength { get; }

    /// <summary>
    /// The default "ReversedHex" names a member of CardType, which is the property's type.
    /// </summary>
    [DeviceKey(defaultValue: "ReversedHex", ConfigValueType.CardNumberFormat, IsManualSetting = true, DisplayName = "Card number format")]
    CardType CardNumberFormat { get; }
}
