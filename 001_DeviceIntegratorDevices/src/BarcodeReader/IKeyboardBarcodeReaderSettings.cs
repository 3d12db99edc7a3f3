/*
 * Declares settings for the keyboard barcode reader, read through the configuration provider under
 * keys beginning "BarcodeReader.Keyboard.". Each read-only property carries a RenameDeviceKey name
 * and a DeviceKey entry that gives its value text, its value type, whether it is a manual setting
 * and a display name. The property type follows the declared value type: bool for Boolean, string
 * for Text and int for Integer.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.BarcodeReader;

[Settings("BarcodeReader.Keyboard.", ConfigurationSource.ConfigurationProvider)]
public interface IKeyboardBarcodeReaderSettings
{
    [RenameDeviceKey("Keyboard card reader propagates barcode scans")]
    [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Keyboard card reader propagates barcode scans")]
    bool KeyboardCardReaderPropagatesBarcodeScans { get; }

    [RenameDeviceKey("Keyboard scanner Prefix")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Keyboard scanner Prefix")]
    string KeyboardScannerPrefix { get; }

    [RenameDeviceKey("Keyboard scanner Sufix")]
    [DeviceKey("", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Keyboard scanner Sufix")]
    string KeyboardScannerSufix { get; }

    [RenameDeviceKey("KeyboardScannerLengthDecoded")]
    [DeviceKey("0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Keyboard Scanner Length Decoded")]
    int KeyboardScannerLengthDecoded { get; }

    /// <summary>
    /// This is the only entry here marked IsManualSetting = false. Its value text is "250", and the
    /// property name says it is in milliseconds.
    /// </summary>
    [RenameDeviceKey("KeyboardScanner.SingleCharacterReadDurationMs")]
    [DeviceKey("250", ConfigValueType.Integer, IsManualSetting = false, DisplayName = "Single character read duration in ms")]
    int SingleCharacterReadDurationMs { get; }
}
