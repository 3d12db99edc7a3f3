/*
 * Builds a settings object for an interface type from the configuration cache rather than from app
 * settings. Create gathers the type and every interface it inherits, then checks that each of
 * those interfaces has a Settings attribute with the same source as the type. It reads each
 * declared property's value through the cache and merges all values into one dictionary keyed by
 * property name. Castle's DictionaryAdapter wraps that dictionary as an implementation of the
 * interface, and each level's values are logged at debug level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Castle.Components.DictionaryAdapter;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Infrastructure.Configuration.SourceFactories
{
    [Dependency]
    public sealed class ConfigurationProviderSourceConfigurationFactory : ISourceConfigurationFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IConfigurationCache _configurationCache;

        public ConfigurationSource Source => ConfigurationSource.ConfigurationProvider;

        public ConfigurationProviderSourceConfigurationFactory(IConfigurationCache configurationCache)
        {
            _configurationCache = configurationCache;
        }

        public object Create(Type type)
        {
            var dictionaryAdapterFactory = new DictionaryAdapterFactory();
            // The type comes first, followed by its inherited interfaces. GetProperties on an
            // interface lists only the properties that interface declares, so each level has to be
            // read separately.
            List<Type> listOfAllInterfaces = GetListOfAllInterfaces(type);
            Dictionary<string, object> selectedConfigs = GetConfigDictionary(listOfAllInterfaces);

            return dictionaryAdapterFactory.GetAdapter<object>(type, selectedConfigs);
        }

        private static List<Type> GetListOfAllInterfaces(Type type)
        {
            var resultList = new List<Type> { type };
            var sourceConfiguration = type.GetCustomAttribute<SettingsAttribute>()?.Source;
            var interfaces = type.GetInterfaces();

            // Validation finishes before any cache lookup is made.
            ValidateInterfaces(interfaces, sourceConfiguration);

            resultList.AddRange(interfaces);

            return resultList;
        }

        private Dictionary<string, object> GetConfigDictionary(List<Type> settingDictionary)
        {
            var selectedConfigs = new Dictionary<string, object>();
            foreach (var setting in settingDictionary)
            {
                var deviceConfigs = CreateSelectedConfigs(setting).ToList();
                // Uses Add rather than the indexer, so two levels declaring a property with the
                // same name make Dictionary.Add throw rather than letting one value replace the
                // other.
                deviceConfigs.ForEach(x => selectedConfigs.Add(x.Key, x.Value));
            }

            return selectedConfigs;
        }

        private Dictionary<string, object> CreateSelectedConfigs(Type type)
        {
            var selectedConfigs = new Dictionary<string, object>();
            var settingsAttribute = type.GetCustomAttribute<SettingsAttribute>();
            var builder = new StringBuilder();

            foreach (PropertyInfo property in type.GetProperties())
            {
                string settingsName;
                // Unlike the app settings source, this source honours RenameDeviceKey, and its key
                // replaces the prefixed name entirely.
                if (property.HasCustomAttribute<RenameDeviceKeyAttribute>())
                {
                    settingsName = property.GetCustomAttribute<RenameDeviceKeyAttribute>().RenamedKey;
                }
                else
                {
                    var keyNameAttribute = property.GetCustomAttribute<KeyNameAttribute>();
                    settingsName = settingsAttribute.Prefix + (keyNameAttribute?.Name ?? property.Name);
                }

                ContractValidation.Strings.IsNotEmpty(settingsName, "Setting name should not be empty");
                var deviceKeyAttribute = property.GetCustomAttribute<DeviceKeyAttribute>();
                // Every property needs [DeviceKey], which supplies the default value and the
                // metadata passed to the cache.
                ContractValidation.IsNotNull(deviceKeyAttribute, $"Property [{property.Name}] from [{type.Name}] should have [DeviceKey] attribute");
                // GetValueOrDefault receives the key together with the attribute's default and
                // metadata. Only the Value of the returned DeviceConfig goes into the adapter
                // dictionary.
                var deviceConfig = _configurationCache.GetValueOrDefault(
                    settingsName,
                    deviceKeyAttribute.DefaultValue,
                    deviceKeyAttribute.ValueType,
                    deviceKeyAttribute.ValueUnit,
                    deviceKeyAttribute.DependsOnKey,
                    deviceKeyAttribute.IsManualSetting,
                    deviceKeyAttribute.DisplayName);

                builder.AppendLine($"    {type.Name}.{property.Name} ({settingsName}) => {deviceConfig.Value}");

                selectedConfigs[property.Name] = deviceConfig.Value;
            }

            // One dump is written per type or interface, each scoped by that level's own device
            // kind.
            DumpConfiguration(settingsAttribute.DeviceKind, Source, builder.ToString().TrimEnd());

            return selectedConfigs;
        }

        /// <summary>
        /// Checks every inherited interface for a Settings attribute whose source matches the outer
        /// type's, so one adapter never merges settings declared for different sources.
        /// </summary>
        private static void ValidateInterfaces(IEnumerable<Type> interfacesList, ConfigurationSource? source)
        {
            foreach (var baseInterface in interfacesList)
            {
                var settingsAttributePresent = baseInterface.HasCustomAttribute<SettingsAttribute>();
                ContractValidation.Conditions.ShouldBeTrue(settingsAttributePresent, $"Base interface [{baseInterface.Name}] should have [Settings] attribute");

                var interfaceSource = baseInterface.GetCustomAttribute<SettingsAttribute>().Source;
                var condition = interfaceSource == source;
                ContractValidation.Conditions.ShouldBeTrue(condition, $"Base interface [{baseInterface.Name}] should have [{source.ToString()}] source but have [{interfaceSource.ToString()}] source");
            }
        }

        /// <summary>
        /// Routes the dump the same way as the app settings factory: to the devices log scoped by
        /// device kind, or to the application log when there is no kind.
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
