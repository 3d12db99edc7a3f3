/*
 * Describes one device setting property: default text, value type, optional unit, dependency key,
 * display name, and whether it is set manually, which defaults to true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public sealed class DeviceKeyAttribute : Attribute
    {
        private readonly string _defaultValue;

        public bool IsManualSetting { get; set; } = true;

        public string DefaultValue
        {
            get
            {
                // A null or empty default becomes "False" for Boolean settings; for any other type
                // the stored null or empty default is returned as is.
                return !string.IsNullOrEmpty(_defaultValue)
                    ? _defaultValue
                    : ValueType == DeviceConfig.ConfigValueType.Boolean
                        ? bool.FalseString
                        : _defaultValue;
            }
        }

        /// <summary>
        /// Fixed by the constructor; the remaining options are set as named arguments.
        /// </summary>
        public DeviceConfig.ConfigValueType ValueType { get; private set; }
        public DeviceConfig.ConfigValueUnit? ValueUnit { get; set; }
        public string DependsOnKey { get; set; }
        public string DisplayName { get; set; }

        public DeviceKeyAttribute(string defaultValue, DeviceConfig.ConfigValueType valueType)
        {
            _defaultValue = defaultValue;
            ValueType = valueType;
        }
    }
}
