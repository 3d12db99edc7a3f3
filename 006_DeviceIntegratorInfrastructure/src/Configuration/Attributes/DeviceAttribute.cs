/*
 * Marks a device class with its kind, name, display name and settings interfaces, and checks in
 * the constructor that every listed settings type carries SettingsAttribute.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using System;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DeviceAttribute : Attribute
    {
        public DeviceKind Kind { get; }
        public string Name { get; }
        public string DisplayName { get; }
        public Type[] Settings { get; }

        public DeviceAttribute(DeviceKind kind, string name, string displayName, params Type[] settings)
        {
            Kind = kind;
            Name = name;
            DisplayName = displayName;

            // This runs whenever reflection instantiates the attribute; the message lists each
            // settings type lacking the attribute, and with no settings at all All is true.
            Func<bool> dustbin = () => settings.All(x => x.HasCustomAttribute<SettingsAttribute>());
            ContractValidation.Validate(dustbin, $"For device [{name}] not all settings interfaces have [Settings] attribute :" +
                                                    $" [{string.Join(", ", settings.Where(x => !x.HasCustomAttribute<SettingsAttribute>()).Select(x => x.Name))}]");

            Settings = settings;
        }
    }
}
