/*
 * Declares sales-level boolean flags, read from the configuration provider under the Sales.
 * prefix. Each flag defaults to false and none is a manual setting.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [Settings("Sales.", ConfigurationSource.ConfigurationProvider)]
    public interface ISaleServiceSettings
    {
        /// <summary>
        /// KeyName stores this flag as Portugal.IsFiskalizationOn, whose spelling differs from the
        /// property name, so the key must keep that exact spelling.
        /// </summary>
        [KeyName("Portugal.IsFiskalizationOn")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false)]
        public bool IsPortugalFiscalizationOn { get; }

        /// <summary>
        /// Uses the same IsFiskalizationOn key spelling under Croatia.
        /// </summary>
        [KeyName("Croatia.IsFiskalizationOn")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false)]
        public bool IsCroatiaFiscalizationOn { get; }

        /// <summary>
        /// Has no KeyName attribute, unlike the three country flags.
        /// </summary>
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false)]
        public bool UserReceiptNumberCustomGenerator { get; }

        /// <summary>
        /// Stored as SaudiArabia.IsFiskalizationOn, while the property is spelled
        /// IsSaudiFiscalisationOn.
        /// </summary>
        [KeyName("SaudiArabia.IsFiskalizationOn")]
        [DeviceKey(defaultValue: "false", valueType: ConfigValueType.Boolean, IsManualSetting = false)]
        public bool IsSaudiFiscalisationOn { get; }
    }
}
