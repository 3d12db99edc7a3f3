/*
 * Hand-set CRT591 dispenser settings under CardSupplier.CRT591.: the serial link, the pickup
 * timeout and how card number length is handled, with defaults given as text.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591;

[Settings("CardSupplier.CRT591.", kind: DeviceKind.CardSupplier)]
public interface ICrt591Settings
{
    [DeviceKey(defaultValue: "38400", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Baud rate")]
    int BaudRate { get; }

    /// <summary>
    /// Integer COM port number, with a default of 0.
    /// </summary>
    [DeviceKey(defaultValue: "0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "COM Port")]
    int ComPort { get; }

    /// <summary>
    /// The value is in seconds; the default of 60 is one minute.
    /// </summary>
    [DeviceKey(defaultValue: "60", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Card pickup timeout (in seconds)")]
    int PickupTimeoutInSeconds { get; }

    [DeviceKey(defaultValue: "14", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Card number length")]
    int CardLength { get; }

    /// <summary>
    /// Off by default; its display text ties it to CardLength, whose default is 14.
    /// </summary>
    [DeviceKey(defaultValue: "false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "If card number length should be shorter than expected, get last X digits.")]
    bool GetLastXDigits { get; }
}
