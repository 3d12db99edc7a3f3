/*
 * Builds a settings object for an interface type from the application's IConfiguration. Each
 * property is looked up under its prefixed key, and blank values fall back to the property's
 * DefaultValue attribute. The collected strings go to Castle's DictionaryAdapter, which returns an
 * object implementing the interface and backed by that dictionary. A debug dump of the values is
 * logged for each type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using Castle.Components.DictionaryAdapter;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using Microsoft.Extensions.Configuration;
using NLog;

namespace DeviceIntegrator.Infrastructure.Configuration.SourceFactories
{
    [Dependency]
    public sealed class AppSettingsSourceConfigurationFactory : ISourceConfigurationFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IConfiguration _configuration;

        public ConfigurationSource Source => ConfigurationSource.AppSettings;

        public AppSettingsSourceConfigurationFactory(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public object Create(Type type)
        {
            var dictionaryAdapterFactory = new DictionaryAdapterFactory();
            var settingsAttribute = type.GetCustomAttribute<SettingsAttribute>();
            var properties = type.GetProperties();
            var selectedConfigs = new Dictionary<string, string>();

            var builder = new StringBuilder();

            foreach (var property in properties)
            {
                // RenameDeviceKey belongs only to the configuration provider source. Here any
                // property carrying it fails contract validation.
                ContractValidation.Validate(() => !property.HasCustomAttribute<RenameDeviceKeyAttribute>(),
                    "You should not rename settings form AppSettings this attribute works only with Configuration Provider Source");

                var keyNameAttribute = property.GetCustomAttribute<KeyNameAttribute>();
                // For example, prefix "Scale." with [KeyName("TimeoutMs")] reads
                // "Scale.TimeoutMs"; without KeyName it reads "Scale." plus the property name.
                var settingsName = settingsAttribute.Prefix + (keyNameAttribute?.Name ?? property.Name);
                var value = _configuration[settingsName];

                if (string.IsNullOrWhiteSpace(value))
                {
                    // Empty or whitespace values fall back to the DefaultValue attribute as text,
                    // so [DefaultValue(500)] gives "500". With no such attribute the value stays
                    // null.
                    value = property.GetCustomAttribute<DefaultValueAttribute>()?.Value.ToString();
                }

                builder.AppendLine($"    {type.Name}.{property.Name} => {value}");
                // Keyed by property name, not by setting key, because the adapter looks up each
                // interface property by its own name.
                selectedConfigs[property.Name] = value;
            }

            DumpConfiguration(settingsAttribute.DeviceKind, Source, builder.ToString().TrimEnd());

            return dictionaryAdapterFactory.GetAdapter<string>(type, selectedConfigs);
        }

        /// <summary>
        /// Sends the dump at debug level to the devices log under "Configuration::" plus the device
        /// kind name. When the type has no device kind, it goes to the application log instead.
        /// </summary>
        private static void DumpConfiguration(Quaratro.Common.Devices.DeviceKind? deviceKind, ConfigurationSource source, string configurationDump)
        {
            var logEventBuilder = Logger.ForDebugEvent().Message("Settings from {0} are registered:\r\n{1}", source, configurationDump);
            if (deviceKind != null)
            {
                logEventBuilder.SetLogFileScope(LogFile.Devices, $"Configuration::{deviceKind.Value:G}");
            }
            else
            {
                logEventBuilder.SetLogFileScope(LogFile.Application, "Configuration");
            }

            logEventBuilder.Log();
        }
    }
}
