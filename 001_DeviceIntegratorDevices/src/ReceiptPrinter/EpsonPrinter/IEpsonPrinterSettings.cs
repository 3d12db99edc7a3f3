/*
 * Declares the Windows receipt printer settings, read from the configuration provider under
 * ReceiptPrinter.WindowsPrinter.: the printer choice, the flag to use it for receipts, the copy
 * count, the number prefix and two further boolean flags.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [Settings("ReceiptPrinter.WindowsPrinter.", ConfigurationSource.ConfigurationProvider)]
    public interface IEpsonPrinterSettings
    {
        /// <summary>
        /// Defaults to the text Windows Printer, and DependsOnKey ties it to the EPSON use as
        /// receipt printer key, which is the renamed key of UseAsReceiptPrinter below.
        /// </summary>
        [RenameDeviceKey("ReceiptPrinter")]
        [DeviceKey("Windows Printer", valueType: ConfigValueType.SystemPrinter, DependsOnKey = "EPSON use as receipt printer", DisplayName = "Windows Printer")]
        public string SelectedWindowsPrinter { get; }

        /// <summary>
        /// Not a manual setting, and defaults to false, so the selected printer above is tied to a
        /// flag that starts off.
        /// </summary>
        [RenameDeviceKey("EPSON use as receipt printer")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "Windows printer")]
        public bool UseAsReceiptPrinter { get; }

        /// <summary>
        /// Defaults to two copies, held as a short.
        /// </summary>
        [RenameDeviceKey("EPSON number of copies")]
        [DeviceKey(defaultValue: "2", valueType: ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Number of copies")]
        public short NumberOfCopies { get; }

        /// <summary>
        /// An empty default means receipt numbers carry no prefix unless one is configured.
        /// </summary>
        [RenameDeviceKey("EPSON prefix")]
        [DeviceKey(defaultValue: "", valueType: ConfigValueType.Text, IsManualSetting = true, DisplayName = "Receipt number's prefix")]
        public string ReceiptNumberPrefix { get; }

        /// <summary>
        /// This flag and the next one default to false, are not manual settings and have an empty
        /// display name.
        /// </summary>
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "")]
        public bool ResetNumberOnCloseDay { get; }

        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "")]
        public bool UseEscCommandForCashDrawer { get; }
    }
}
