/*
 * Declares POSNET printer settings, read from the configuration provider under
 * PosnetThermalPrinter.: fixed-port use, the port, printer family flags, a fiscalization check and
 * an online flag. Every one is a manual setting.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Settings("PosnetThermalPrinter.", ConfigurationSource.ConfigurationProvider)]
    public interface IPosnetThermalPrinterSettings
    {
        [RenameDeviceKey("POSNET use fixed port")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "POSNET use fixed port")]
        public bool IsUsingFixedPort { get; }

        /// <summary>
        /// Defaults to 0, and it pairs with IsUsingFixedPort, which defaults to false.
        /// </summary>
        [RenameDeviceKey("POSNET port")]
        [DeviceKey(defaultValue: "0", valueType: ConfigValueType.Integer, IsManualSetting = true, DisplayName = "POSNET port")]
        public int Port { get; }

        /// <summary>
        /// The Innova, Elzab, Novitus and EMAR flags are separate booleans, each defaulting to
        /// false.
        /// </summary>
        [RenameDeviceKey("Is Innova")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is Innova")]
        public bool IsInnova { get; }

        [RenameDeviceKey("Is Elzab")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is Elzab")]
        public bool IsElzab { get; }

        /// <summary>
        /// The renamed key is camel case, innovaDecreaseCashState, unlike the spaced names of the
        /// neighbouring keys.
        /// </summary>
        [RenameDeviceKey("innovaDecreaseCashState")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Innova decrease cash state")]
        public bool InnovaDecreaseCashState { get; }

        [RenameDeviceKey("Is Novitus")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is Novitus")]
        public bool IsNovitus { get; }

        /// <summary>
        /// The only family flag with no RenameDeviceKey attribute.
        /// </summary>
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is EMAR")]
        public bool IsEmar { get; }

        /// <summary>
        /// The only flag in this interface that defaults to true.
        /// </summary>
        [RenameDeviceKey("POSNET check if fiscalized")]
        [DeviceKey(defaultValue: "true", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "POSNET check if fiscalized")]
        public bool IsFiscalized { get; }

        /// <summary>
        /// Like IsEmar, it has no RenameDeviceKey attribute and defaults to false.
        /// </summary>
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = true, DisplayName = "Is Online printer")]
        public bool IsOnlinePrinter { get; }
    }
}
