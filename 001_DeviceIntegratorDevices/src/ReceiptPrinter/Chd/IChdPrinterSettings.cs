/*
 * Declares the CHD receipt printer settings, read from the configuration provider under the
 * ChdPrinter. prefix. Each setting is marked manual and carries an alternate key name through
 * RenameDeviceKey. The first DeviceKey argument is the default value, as the answer file display
 * names show.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd
{
    [Settings("ChdPrinter.", ConfigurationSource.ConfigurationProvider, DeviceKind.ReceiptPrinter)]
    public interface IChdPrinterSettings
    {
        /// <summary>
        /// The command file name defaults to the text command.
        /// </summary>
        [DeviceKey("command", DeviceConfig.ConfigValueType.Text, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Command file name")]
        string CommandFileName { get; }
        
        /// <summary>
        /// The exec path defaults to empty text.
        /// </summary>
        [DeviceKey("", DeviceConfig.ConfigValueType.Text, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Exec path")]
        string ExecPath { get; }

        [DeviceKey("", DeviceConfig.ConfigValueType.Text, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Ini file name")]
        string IniFileName { get; }

        /// <summary>
        /// The card mapping defaults to CARD, which matches the ChdPaymentType.CARD member name.
        /// </summary>
        [DeviceKey("CARD", DeviceConfig.ConfigValueType.Text, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Card mapping")]
        string CardMapping { get; }
        
        /// <summary>
        /// nameof stores the default as the string CHDLatvia, so renaming the enum member also
        /// changes the stored default.
        /// </summary>
        [DeviceKey(nameof(CHDProtocol.CHDLatvia), DeviceConfig.ConfigValueType.CHDProtocol, IsManualSetting = true)]
        [RenameDeviceKey("CHDPRINTER Protocol")]
        CHDProtocol Protocol { get; }
    }
}
