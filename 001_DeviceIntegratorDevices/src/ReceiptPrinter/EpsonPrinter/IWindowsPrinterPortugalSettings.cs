/*
 * Declares the Portugal receipt output settings, read from the configuration provider: the page
 * format, the Acrobat Reader path, the PDF folder and the PDF printer name, all of them manual
 * settings.
 */
using static DeviceIntegrator.Devices.RdlcPrinting.PageSetup;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;


namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [Settings("ReceiptPrinter.WindowsPrinter.Portugal.", ConfigurationSource.ConfigurationProvider)]
    public interface IWindowsPrinterPortugalSettings
    {
        /// <summary>
        /// Configured as text but typed as Predefined page setup, so the text, such as A4 or
        /// ReceiptConfig, must name a Predefined value, and it defaults to ReceiptConfig.
        /// </summary>
        [DeviceKey(defaultValue: "ReceiptConfig", valueType: ConfigValueType.Text, IsManualSetting = true, DisplayName = "Receipt's format [eg. A4 or ReceiptConfig]")]
        public Predefined ReceiptFormat { get; }

        /// <summary>
        /// Defaults to the Reader executable path under the 32-bit Program Files folder.
        /// </summary>
        [DeviceKey("C:\\Program Files (x86)\\Adobe\\Acrobat Reader DC\\Reader\\AcroRd32.exe", valueType: ConfigValueType.Text, IsManualSetting = true, DisplayName = "Adobe Acrobat Reader's path")]
        public string AcrobatReaderPath { get; }

        /// <summary>
        /// Defaults to the root of drive C.
        /// </summary>
        [DeviceKey(defaultValue: "C:\\", valueType: ConfigValueType.Text, IsManualSetting = true, DisplayName = "PDF storage directory")]
        public string PdfStorageDir { get;}

        /// <summary>
        /// Defaults to the Windows built-in PDF printer.
        /// </summary>
        [DeviceKey(defaultValue: "Microsoft Print to PDF", valueType: ConfigValueType.Text, IsManualSetting = true, DisplayName = "PDF printer name")]
        public string PdfPrinterName { get;}
    }
}
