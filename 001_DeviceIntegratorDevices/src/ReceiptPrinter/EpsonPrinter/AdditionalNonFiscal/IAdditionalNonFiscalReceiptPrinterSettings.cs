/*
 * Declares the settings for an additional non-fiscal receipt printer: which printer is selected,
 * whether it is available in general and for receipts or user confirmations, its printer name and
 * its copy count.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.AdditionalNonFiscal
{
    /// <summary>
    /// Named arguments pick the prefix and a DeviceKind instead of a ConfigurationSource, unlike
    /// the other settings interfaces here.
    /// </summary>
    [Settings(
        prefix: "NonFiscalReceiptPrinter.",
        kind: DeviceKind.NonFiscalReceiptPrinter
    )]
    public interface IAdditionalNonFiscalReceiptPrinterSettings
    {
        /// <summary>
        /// Unlike its neighbours, it has no IsManualSetting flag and no display name, and it
        /// defaults to an empty string.
        /// </summary>
        [RenameDeviceKey("IAdditionalNonFiscalReceiptPrinter")]
        [DeviceKey(defaultValue: "", valueType: ConfigValueType.Text)]
        public string SelectedAdditionalNonFiscalReceiptPrinter { get; }

        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is available")]
        public bool IsAvailable { get; }

        /// <summary>
        /// KeyName stores this flag under IsAvailable.Receipt, beside the plain IsAvailable key,
        /// and it defaults to false.
        /// </summary>
        [KeyName("IsAvailable.Receipt")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Can print receipt")]
        public bool IsAvailableForReceipt { get; }

        /// <summary>
        /// Stored under IsAvailable.UserConfirmation and defaults to false, like the receipt flag.
        /// </summary>
        [KeyName("IsAvailable.UserConfirmation")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Can print user confirmation")]
        public bool IsAvailableForUserConfirmation { get; }

        /// <summary>
        /// The default value is passed positionally, so the printer name defaults to the text
        /// Windows printer.
        /// </summary>
        [DeviceKey("Windows printer", valueType: ConfigValueType.SystemPrinter, IsManualSetting = true, DisplayName = "Printer Name")]
        public string Name { get; }

        /// <summary>
        /// Defaults to two copies, held as a short.
        /// </summary>
        [DeviceKey(defaultValue: "2", valueType: ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Number of copies")]
        public short NumberOfCopies { get; }
    }
}
