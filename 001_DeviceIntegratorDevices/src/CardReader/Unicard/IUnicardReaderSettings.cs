/*
 * Hand-set Unicard reader settings under CardReader.Unicard.: availability, serial link, data
 * coding and expected lengths. Each property is linked by RenameDeviceKey to a key that equals its
 * display name.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.Unicard;

[Settings("CardReader.Unicard.", kind: DeviceKind.CardReader)]
public interface IUnicardReaderSettings
{
    [RenameDeviceKey("UnicardAvailable")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "UnicardAvailable")]
    bool IsUnicardAvailable { get; }

    [RenameDeviceKey("UnicardBaudRate")]
    [DeviceKey("9600", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "UnicardBaudRate")]
    int UnicardBaudRate { get; }

    [RenameDeviceKey("UnicardPortNumber")]
    [DeviceKey("5", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "UnicardPortNumber")]
    int UnicardPortNumber { get; }

    /// <summary>
    /// The default "TextWithEOL" names a CodingMode member and is read through
    /// ConfigValueType.UnicardCodingMode.
    /// </summary>
    [RenameDeviceKey("UnicardMode")]
    [DeviceKey("TextWithEOL", ConfigValueType.UnicardCodingMode, IsManualSetting = true, DisplayName = "UnicardMode")]
    CodingMode UnicardMode { get; }

    /// <summary>
    /// The raw length and the decoded length both default to 14 but are separate keys, so a coding
    /// that changes the length can set them apart.
    /// </summary>
    [RenameDeviceKey("UnicardLength")]
    [DeviceKey("14", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "UnicardLength")]
    int UnicardLength { get; }

    [RenameDeviceKey("UnicardLengthDecoded")]
    [DeviceKey("14", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "UnicardLengthDecoded")]
    int UnicardLengthDecoded { get; }
}
