using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.BarcodeReader;

/// <summary>
/// Keys under this prefix can come from either configuration source, per the Both flag.
/// </summary>
[Settings("BarcodeReader.Keyboard.", ConfigurationSource.Both)]
public interface IKeyboardBarcodeReaderSettings
{
    /// <summary>
    /// Each RenameDeviceKey keeps the older display-style key name so values stored under it still
    /// map to this setting.
    /// </summary>
    [RenameDeviceKey("Keyboard card reader propagates barcode scans")]
    [DeviceKey("false", ConfigValueType.Bool, IsManualSetting = true, DisplayName = "Keyboard card reader propagates barcode scans")]
    bool KeyboardCardReaderPropagatesBarcodeScans { get; }

    [RenameDeviceKey("Keyboard scanner Prefix")]
    [DeviceKey("", ConfigValueType.String, IsManualSetting = true, DisplayName = "Keyboard scanner Prefix")]
    string KeyboardScannerPrefix { get; }

    [RenameDeviceKey("Keyboard scanner Sufix")]
    [DeviceKey("", ConfigValueType.String, IsManualSetting = true, DisplayName = "Keyboard scanner Sufix")]
    string KeyboardScannerSufix { get; }

    /// <summary>
    /// Defaults to 0, the integer default given in the attribute.
    /// </summary>
    [RenameDeviceKey("KeyboardScannerLengthDecoded")]
    [DeviceKey("0", ConfigValueType.Int, IsManualSetting = true, DisplayName = "Keyboard Scanner Length Decoded")]
    int KeyboardScannerLengthDecoded { get; }

    /// <summary>
    /// Not a manual setting, so it is not offered for hand editing; the default is 250 ms per
    /// character.
    /// </summary>
    [RenameDeviceKey("KeyboardScanner.SingleCharacterReadDurationMs")]
    [DeviceKey("250", ConfigValueType.Int, IsManualSetting = false, DisplayName = "Single character read duration in ms")]
    int SingleCharacterReadDurationMs { get; }
}
