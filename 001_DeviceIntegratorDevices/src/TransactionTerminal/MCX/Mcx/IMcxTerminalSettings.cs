/*
 * Terminal settings read under the terminal key prefix: the printer name plus the end-of-day
 * report email options.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Settings("IElavonTerminalIpProvider.Mcx.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IMcxTerminalSettings
    {
        /// <summary>
        /// Only PrinterName is a manual setting. Its value type is SystemPrinter and its default is
        /// the text Windows printer.
        /// </summary>
        [DeviceKey("Windows printer", ConfigValueType.SystemPrinter, IsManualSetting = true, DisplayName = "Windows printer")]
        string PrinterName { get; }

        /// <summary>
        /// SendEndDayReport is a Boolean key whose default is the text false.
        /// </summary>
        [DeviceKey("false", ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "Send end day report by email")]
        bool SendEndDayReport { get; }
        /// <summary>
        /// The subject and body have non-empty text defaults, while ToEmail defaults to empty.
        /// </summary>
        [DeviceKey("MCX Ingenico daily report", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Subject")]
        string MessageSubject { get; }
        [DeviceKey("Please see the attached document for more details.", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Text")]
        string MessageBody { get; }
        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Receiver's email")]
        string ToEmail { get; }
    }
}
