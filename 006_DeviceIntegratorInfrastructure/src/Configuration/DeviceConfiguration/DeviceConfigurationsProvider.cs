/*
 * Builds the catalogue of devices and their settings by reflection: it scans the given assemblies
 * for classes with DeviceAttribute, gets an instance of each listed settings interface, and turns
 * every property into a DeviceConfig entry. Results are cached per combination of the virtual flag
 * and assembly names; GetOrAdd's factory only creates the AtomicLazy wrapper, and the build itself
 * runs on first Value. As a singleton, the cache lives as long as the container, so setting values
 * read at build time are not refreshed.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public sealed class DeviceConfigurationsProvider : IDeviceConfigurationsProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISelectedDevicesSettings _selectedDevicesSettings;
        private readonly ISettingsFactory _settingsFactory;
        private readonly ISettingNameResolver _settingNameResolver;

        private readonly ConcurrentDictionary<string, AtomicLazy<DeviceConfigurations>> _deviceConfigurationsCache =
          new ConcurrentDictionary<string, AtomicLazy<DeviceConfigurations>>();

        public DeviceConfigurationsProvider(ISelectedDevicesSettings selectedDevicesSettings, ISettingsFactory settingsFactory, ISettingNameResolver settingNameResolver)
        {
            _selectedDevicesSettings = selectedDevicesSettings;
            _settingsFactory = settingsFactory;
            _settingNameResolver = settingNameResolver;
        }

        public DeviceConfigurations Get(bool includeVirtual = false, params Assembly[] assemblies)
        {
            var key = GetCacheKey(includeVirtual, assemblies);
            // With no assemblies the result is an empty catalogue, cached under its own key.
            return _deviceConfigurationsCache.GetOrAdd(key, k => new AtomicLazy<DeviceConfigurations>(() => GetDeviceConfigurations(includeVirtual, assemblies))).Value;
        }

        private static string GetCacheKey(bool includeVirtual, IEnumerable<Assembly> assemblies)
        {
            // Sorting lets the same assemblies in any order share one entry, e.g. false with A and
            // B gives "includeVirtual:False::assemblies:A;B".
            var assembliesNames = assemblies.Select(a => a.FullName).OrderBy(an => an);
            return $"includeVirtual:{includeVirtual}::assemblies:{string.Join(";", assembliesNames)}";
        }

        private DeviceConfigurations GetDeviceConfigurations(bool includeVirtual, params Assembly[] assemblies)
        {
            // Logging during the build goes to the configurations log file scope, which the using
            // block leaves on return or throw.
            using (LoggingManager.SetLogFileScope(LogFile.ConfigurationsProvider, "ConfigurationsProvider"))
            {
                try
                {
                    // An exclusive choice: true lists only virtual devices, false only non-virtual
                    // ones, never both together.
                    var devices = assemblies.SelectMany(x => x.SafeGetTypes())
                        .Where(x => (includeVirtual && x.HasCustomAttribute<VirtualDeviceAttribute>() && x.HasCustomAttribute<DeviceAttribute>())
                            || (!includeVirtual && !x.HasCustomAttribute<VirtualDeviceAttribute>() && x.HasCustomAttribute<DeviceAttribute>()))
                        .Select(x => x.GetCustomAttribute<DeviceAttribute>())
                        .ToList();
                    var devicesConfigurations = devices.Select(SelectDeviceConfiguration).ToList();
                    var result = new DeviceConfigurations(devicesConfigurations);

                    return result;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to create device configuration cache");
                    throw;
                }
            }
        }

        private DeviceConfiguration SelectDeviceConfiguration(DeviceAttribute device)
        {
            // Entries from several settings interfaces are merged, and Distinct keeps the first of
            // each duplicate, i.e. the one from the earlier interface in the attribute's list.
            var config = device.Settings.SelectMany(SelectDevicesSettings).Distinct(new DeviceConfigEqualityComparer()).ToList();

            return new DeviceConfiguration(device.Name, device.DisplayName, device.Kind, config);
        }

        private IEnumerable<DeviceConfig> SelectDevicesSettings(Type settingType)
        {
            var settingInstance = _settingsFactory.Create(settingType);
            var settingsAttribute = settingType.GetCustomAttribute<SettingsAttribute>();
            // GetProperties on an interface returns only its own properties, not those of
            // interfaces it extends.
            return settingType.GetProperties().Select(prop => SelectDeviceConfigurationKeys(settingType, settingInstance, settingsAttribute, prop));
        }

        private DeviceConfig SelectDeviceConfigurationKeys(Type settingType, object settingInstance, SettingsAttribute settingsAttribute,
            PropertyInfo prop)
        {
            try
            {
                var attribute = prop.GetCustomAttribute<DeviceKeyAttribute>();
                // Every property of a settings interface must carry DeviceKeyAttribute; the
                // message names the property and interface.
                ContractValidation.IsNotNull(attribute, $"Property [{prop.Name}] from [{settingType.Name}] do not have [DeviceKey] attribute");

                var key = _settingNameResolver.Resolve(settingsAttribute, prop, settingInstance);
                // Values are kept as text via ToString, e.g. a bool true becomes "True".
                var value = prop.GetValue(settingInstance).ToString();
                // Type and unit are stored as enum member names, the unit staying null when the
                // attribute sets none.
                var type = Enum.GetName(attribute.ValueType.GetType(), attribute.ValueType);
                var unit = attribute.ValueUnit == null ? null : Enum.GetName(attribute.ValueUnit.GetType(), attribute.ValueUnit);

                return new DeviceConfig(key, value, type, unit, attribute.DependsOnKey, attribute.IsManualSetting, attribute.DisplayName);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on setting device config {0}.{1}", settingType.Name, prop.Name);
                throw;
            }
        }
    }
}
