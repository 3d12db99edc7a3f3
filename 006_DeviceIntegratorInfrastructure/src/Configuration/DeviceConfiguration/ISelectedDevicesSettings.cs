/*
 * Declares one text setting per device kind, read from ConfigurationSource.ConfigurationProvider
 * under the "SelectedDevices." prefix. Each property holds the selected device for its kind. Each
 * property is tagged with the same two attributes: a DeviceKey giving the default and value type,
 * and a RenameDeviceKeyExtended pairing a device interface name with the LogFile for that kind.
 * How the attributes are read is not part of this interface; it only carries the values.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    [Settings("SelectedDevices.", ConfigurationSource.ConfigurationProvider)]
    public interface ISelectedDevicesSettings
    {
        /// <summary>
        /// Every property repeats this pattern: the same DeviceKey arguments with
        /// ConfigValueType.Text, and a rename pairing of an interface name with a LogFile. A new
        /// device kind should follow the same pattern.
        /// </summary>
        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IAccessServer", LogFile.AccessServer)]
        string SelectedAccessServier { get; }

        /// <summary>
        /// The paired interface name is not derived from the property name, so the two need not
        /// match. Check the pairing rather than inferring it from the property.
        /// </summary>
        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IElavonTerminalIpProvider", LogFile.TransactionTerminal)]
        string SelectedTerminal { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IReceiptPrinter", LogFile.ReceiptPrinter)]
        string SelectedPrinter { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ICardReader", LogFile.CardReader)]
        string SelectedCardReader { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IBenefitCardReader", LogFile.BenefitCardReader)]
        string SelectedBenefitCardReader { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ICardSupplier", LogFile.CardSupplier)]
        string SelectedCardSupplier { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IDocumentScanner", LogFile.DocumentScanner)]
        string SelectedDocumentScanner { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IFiscalizationControl", LogFile.FiscalizationControl)]
        string SelectedFiscalizationControl { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ILockerManager", LogFile.LockerManager)]
        string SelectedLockerManager { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IFingerprintReader", LogFile.FingerprintReader)]
        string SelectedFingerprintReader { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ITicketPrinter", LogFile.TicketPrinter)]
        string SelectedTicketPrinter { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ICardPrinter", LogFile.CardPrinter)]
        string SelectedCardPrinter { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IBarcodeReader", LogFile.BarcodeReader)]
        string SelectedBarcodeReader { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IBacklight", LogFile.Backlight)]
        string SelectedBacklight { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("ISignatureReader", LogFile.SignatureReader)]
        string SelectedSignatureReader { get; }

        /// <summary>
        /// Each property maps to its own LogFile value, and no value is shared between properties.
        /// </summary>
        [DeviceKey("", DeviceConfig.ConfigValueType.Text)]
        [RenameDeviceKeyExtended("IAdditionalNonFiscalReceiptPrinter", LogFile.AdditionalNonFiscalReceiptPrinter)]
        string SelectedAdditionalNonFiscalReceiptPrinter { get; }
    }
}
