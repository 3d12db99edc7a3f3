/*
 * Works out the configuration key for a settings property. A RenameDeviceKey attribute's key is
 * used as is. Otherwise the Settings prefix is joined to the KeyName attribute's name or the
 * property name; for example, prefix "Printer." and property Port give "Printer.Port".
 */
using System.Reflection;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    [Dependency]
    public sealed class SettingNameResolver : ISettingNameResolver
    {
        public string Resolve(SettingsAttribute settingsAttribute, PropertyInfo propertyInfo, object instance)
        {
            string settingName;
            if (propertyInfo.HasCustomAttribute<RenameDeviceKeyAttribute>())
            {
                settingName = propertyInfo.GetCustomAttribute<RenameDeviceKeyAttribute>().RenamedKey;
            }
            else
            {
                var keyNameAttribute = propertyInfo.GetCustomAttribute<KeyNameAttribute>();
                settingName = settingsAttribute.Prefix + (keyNameAttribute?.Name ?? propertyInfo.Name);
            }

            return settingName;
        }
    }
}
