/*
 * Settings for the PCEftpos terminal connection, printing and timeouts; through DeviceKey, each
 * property declares a default held as text, a value type, a display name and the manual-setting
 * flag.
 */
using System.ComponentModel;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.StatusCodes;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos
{
    /// <summary>
    /// Binds the interface to the prefix "Terminal.PcPosEft.", the ConfigurationProvider source and
    /// the TransactionTerminal device kind.
    /// </summary>
    [SettingsAttribute("Terminal.PcPosEft.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IPCEftPosSettings
    {
        [DeviceKey("127.0.0.1", valueType: DeviceConfig.ConfigValueType.Text, DisplayName = "Terminal service ip", IsManualSetting = true)]
        string PCPosRftIp { get; }

        /// <summary>
        /// The default "6001" is a string even though valueType is Integer and the property is an
        /// int; boolean defaults are written as "false" or "true" in the same way.
        /// </summary>
        [DeviceKey("6001", valueType: DeviceConfig.ConfigValueType.Integer, DisplayName = "Terminal service port", IsManualSetting = true)]
        int PCPosRftPort { get; }

        [DeviceKey("false", valueType: DeviceConfig.ConfigValueType.Boolean, DisplayName = "Is test flag", IsManualSetting = true)]
        bool IsTrainingMode { get; }

        [DeviceKey("true", valueType: DeviceConfig.ConfigValueType.Boolean, DisplayName = "Is using windows printer flag", IsManualSetting = true)]
        bool IsUsingWindowsPrinter { get; }

        /// <summary>
        /// Its valueType is SystemPrinter rather than Text, and its default is a printer name
        /// string.
        /// </summary>
        [DeviceKey("Microsoft Print to PDF", valueType: DeviceConfig.ConfigValueType.SystemPrinter, DisplayName = "Defines printer for transaction terminal PCEftPos", IsManualSetting = true)]
        string PrinterName { get; }

        //Defaults to 30 sec
        [DeviceKey("30", valueType: DeviceConfig.ConfigValueType.Integer, DisplayName = "Defines device initialization timeout in seconds", IsManualSetting = true)]
        int InitializationTimeout { get; }

        [DeviceKey("false", valueType: DeviceConfig.ConfigValueType.Boolean, DisplayName = "Determines if PosWeb shows Pre-settlement button", IsManualSetting = true)]
        bool IsUsingPreSettlement { get; }

        /// <summary>
        /// Like InitializationTimeout, this is a count of seconds with a default of 30.
        /// </summary>
        [DeviceKey("30", valueType: DeviceConfig.ConfigValueType.Integer, DisplayName = "Defines settlement timeout in seconds", IsManualSetting = true)]
        int SettlementTimeout { get; }
    }
}
