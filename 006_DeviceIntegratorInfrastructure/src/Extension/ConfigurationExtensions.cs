/*
 * Builds DeviceConfig entries from the configuration cache for settings classes found by
 * reflection. GetConfigsForDevice walks every public property of each matching type and derives
 * its full key with GetSettingsFullName. It then asks GetValueOrDefault for the cached value,
 * which falls back to the default and metadata from the property's DeviceKeyAttribute. The first
 * property to produce a given key wins, and later duplicates are skipped.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System.Reflection;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Infrastructure.Extension;

public static class ConfigurationExtensions
{

    public static DeviceConfig GetValueOrDefault(this IConfigurationCache configurationCache, string key, string defaultValue, DeviceConfig.ConfigValueType valueType,
        DeviceConfig.ConfigValueUnit? valueUnit, string? dependsOnKey = null, bool isManualSetting = true, string? displayName = null)
    {
        var stringValueUnit = valueUnit?.ToString();
        var keyDisplayName = !string.IsNullOrWhiteSpace(displayName) ? displayName : key;
        // Keys match case-sensitively. A null config list from the cache and a missing key both
        // lead to the default value.
        var configValue = configurationCache.GetDevicesConfigs()
            ?.FirstOrDefault(x => key.Equals(x.Key));
        if (configValue == null)
        {
            return new DeviceConfig(key, defaultValue, valueType.ToString(), stringValueUnit, dependsOnKey, isManualSetting, keyDisplayName);
        }

        if (string.IsNullOrWhiteSpace(configValue.Value))
        {
            return new DeviceConfig(key, defaultValue, valueType.ToString(), stringValueUnit, dependsOnKey, isManualSetting, keyDisplayName);
        }

        var value = configValue.Value;
        // A stored value that doesn't parse for its type is replaced, not rejected: "yes" for a
        // Boolean becomes "false", and "12s" for an Integer or Time becomes "0". Other value types
        // pass through unchecked, and the default value itself is never parsed.
        switch (valueType)
        {
            case DeviceConfig.ConfigValueType.Boolean:
                if (!bool.TryParse(value, out _))
                {
                    value = "false";
                }
                break;
            case DeviceConfig.ConfigValueType.Integer or DeviceConfig.ConfigValueType.Time:
                if (!int.TryParse(value, out _))
                {
                    value = "0";
                }
                break;
        }

        return new DeviceConfig(key, value, valueType.ToString(), stringValueUnit, dependsOnKey, isManualSetting, keyDisplayName);
    }

    public static IList<DeviceConfig> GetConfigsForDevice(this IConfigurationCache configurationCache, Assembly assembly,
        params string[] settingsPrefixes)
    {
        // Only types marked with a ConfigurationProvider-source SettingsAttribute whose prefix is among
        // settingsPrefixes.
        var types = assembly.SafeGetTypes()
            .Where(type =>
            {
                var settingsAttribute = type.GetCustomAttribute<SettingsAttribute>();
                return settingsAttribute is { Source: ConfigurationSource.ConfigurationProvider } && settingsPrefixes.Contains(settingsAttribute.Prefix);
            });

        var deviceConfigs = new List<DeviceConfig>();

        foreach (var type in types)
        {
            // This is non-null here because the filter above only keeps types that carry the
            // attribute.
            var settingsAttribute = type.GetCustomAttribute<SettingsAttribute>();

            foreach (var property in type.GetProperties())
            {
                var settingsFullName = GetSettingsFullName(property, settingsAttribute!);

                if (deviceConfigs.Any(x => x.Key == settingsFullName))
                    continue;

                var deviceKeyAttribute = property.GetCustomAttribute<DeviceKeyAttribute>();
                // Every public property of a matched type must carry DeviceKeyAttribute. The
                // null-forgiving access has no fallback when it is missing.
                var deviceConfig = configurationCache.GetValueOrDefault(settingsFullName, deviceKeyAttribute!.DefaultValue,
                    deviceKeyAttribute.ValueType, deviceKeyAttribute.ValueUnit, deviceKeyAttribute.DependsOnKey, deviceKeyAttribute.IsManualSetting, deviceKeyAttribute.DisplayName);

                deviceConfigs.Add(deviceConfig);
            }
        }

        return deviceConfigs;
    }

    private static string GetSettingsFullName(PropertyInfo property, SettingsAttribute settingsAttribute)
    {
        string settingsName;
        // A renamed key is used exactly as given, without the class prefix. Otherwise the prefix
        // and the KeyName or property name are joined directly, so prefix "Printer." with property
        // Port gives "Printer.Port".
        if (property.HasCustomAttribute<RenameDeviceKeyAttribute>())
        {
            var renameAttribute = property.GetCustomAttribute<RenameDeviceKeyAttribute>();
            settingsName = renameAttribute!.RenamedKey;
        }
        else
        {
            var keyNameAttribute = property.GetCustomAttribute<KeyNameAttribute>();
            settingsName = settingsAttribute.Prefix + (keyNameAttribute?.Name ?? property.Name);
        }
        ContractValidation.Strings.IsNotEmpty(settingsName, "Setting name should not be empty");
        return settingsName;
    }
}
