/*
 * Resolves a setting's name from its SettingsAttribute, the property and the instance holding it.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public interface ISettingNameResolver
    {
        string Resolve(SettingsAttribute settingsAttribute, PropertyInfo propertyInfo, object instance);
    }
}
