/*
 * Holds one device setting as text: its key, value, type and unit names, the key it depends on, a
 * manual-setting flag and a display name. Instances are either built blank or filled by
 * Newtonsoft.Json through the annotated constructor.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public class DeviceConfig
    {
        public enum ConfigValueType
        {
            Integer,

            Text,

            IP,

            Boolean,

            Time,

            SystemPrinter,

            UnicardCodingMode,

            CHDProtocol,

            BacklightOutput,

            CleanCashFlow,

            CardNumberFormat
        }

        public enum ConfigValueUnit
        {
            Milisecond,

            Second
        }

        /// <summary>
        /// Starts every text field as an empty string rather than null and marks the setting as
        /// manual, so a blank instance can be printed or hashed by Key without null checks.
        /// </summary>
        public DeviceConfig()
        {
            Key = string.Empty;
            Value = string.Empty;
            Type = string.Empty;
            Unit = string.Empty;
            DependsOnKey = string.Empty;
            IsManualSetting = true;
            DisplayName = string.Empty;
        }

        /// <summary>
        /// Json.NET calls this constructor and binds each parameter from the JSON property named in
        /// its attribute. This is how the private setters get filled during deserialization.
        /// </summary>
        [JsonConstructor]
        public DeviceConfig([JsonProperty("Key")]string key, [JsonProperty("Value")]string value, 
            [JsonProperty("Type")]string type, [JsonProperty("Unit")]string unit, [JsonProperty("DependsOnKey")]string dependsOnKey, [JsonProperty("IsManualSetting")]bool isManualSetting,
            [JsonProperty("DisplayName")]string displayName)
        {
            Key = key;
            Value = value;
            Type = type;
            Unit = unit;
            DependsOnKey = dependsOnKey;
            IsManualSetting = isManualSetting;
            DisplayName = displayName;
        }

        public string Key { get; private set; }
        public string Value { get; private set; }
        public string Type { get; private set; }
        public string Unit { get; private set; }
        public string DependsOnKey { get; private set; }
        public bool IsManualSetting { get; private set; }
        public string DisplayName { get; private set; }
    }
}
