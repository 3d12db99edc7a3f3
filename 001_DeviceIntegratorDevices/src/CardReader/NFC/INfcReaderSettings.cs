/*
 * Hand-set NFC reader settings under the CardReader.NfcReader. prefix: which reader to open and
 * how to format card numbers.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.CardReader.NFC;

[Settings("CardReader.NfcReader.", kind: DeviceKind.CardReader)]
public interface INfcReaderSettings
{
    /// <summary>
    /// RenameDeviceKey links this to the key NfcReaderName.
    /// </summary>
    [RenameDeviceKey("NfcReaderName")]
    [DeviceKey(defaultValue: "ACS ACR122 0", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Nfc Reader Name")]
    string SelectedNfcReader { get; }

    /// <summary>
    /// The default "Hex" names a CardNumberFormat member.
    /// </summary>
    [RenameDeviceKey("NfcCardNumberFormat")]
    [DeviceKey(defaultValue: "Hex", ConfigValueType.Text, IsManualSetting = true, DisplayName = "Nfc Card Number Format")]
    CardNumberFormat CardNumberFormat { get; }
}
