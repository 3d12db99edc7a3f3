/*
 * Extension methods that scan assemblies with reflection and register what they find in a
 * StructureMap container. Classes with DependencyAttribute are bound to every interface they
 * implement, with the chosen lifetime and an optional name. Interfaces with SettingsAttribute are
 * bound to instances built by IConfigurationFactory, selected by source and by whether they can be
 * defaulted. Classes with DeviceAttribute become named IDevice singletons. Settings registration
 * resolves IConfigurationFactory from the container, so the dependency scan must run before any
 * settings method. WaitForDeviceRegistration handles the settings that need external configuration
 * together with the devices.
 */
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using NLog;
using StructureMap;
using StructureMap.Pipeline;
using StructureMap.TypeRules;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public static class DependencyInjectionContainerExtensions
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Register settings provided using Configuration framework i.e. app.config or web.config as well as SASS configuration service.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assemblies"></param>
        public static void RegisterSettings(this IContainer container, Assembly[] assemblies)
        {
            foreach (var assembly in assemblies) 
            {
                RegisterSettings(container, assembly);
            }
        }

        /// <summary>
        /// Register settings provided using Configuration framework i.e. app.config or web.config as well as SASS configuration service.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assembly"></param>
        private static void RegisterSettings(this IContainer container, Assembly assembly)
        {
            // Only interfaces are taken; a class carrying SettingsAttribute is ignored.
            var settingsTypes = assembly.SafeGetTypes()
                .Where(x => x.IsInterface && x.HasCustomAttribute<SettingsAttribute>());
            // Resolved once per assembly, so IConfigurationFactory must already be registered or
            // this call fails.
            var configurationFactory = container.GetInstance<IConfigurationFactory>();
            foreach (var settingsType in settingsTypes)
            {
                // Use with an object registers that instance. Create therefore runs now, during
                // registration, and every later resolve of the interface returns this same
                // settings object.
                container.Configure(x => x.For(settingsType).Use(configurationFactory.Create(settingsType)));
            }
        }

        /// <summary>
        /// Registers the settings from application settings defined in application configuration file i.e. app.config or web.config.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assemblies"></param>
        public static void RegisterSettingsFromAppSettingsInAssemblies(this IContainer container,
            params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                container.RegisterSettingsFromAppSettings(assembly);
            }
        }

        /// <summary>
        /// Registers the settings from application settings defined in application configuration file i.e. app.config or web.config.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assembly"></param>
        private static void RegisterSettingsFromAppSettings(this IContainer container, Assembly assembly)
        {
            // Each candidate must be an interface with SettingsAttribute, and the second filter
            // keeps only those whose Source is AppSettings.
            var settingsTypes = assembly.SafeGetTypes()
                .Where(x => x.IsInterface && x.HasCustomAttribute<SettingsAttribute>())
                .Where(x => x.GetCustomAttribute<SettingsAttribute>().Source == ConfigurationSource.AppSettings);
            var configurationFactory = container.GetInstance<IConfigurationFactory>();
            foreach (var settingsType in settingsTypes)
            {
                // Same eager creation as in RegisterSettings: the settings object is built here,
                // not at resolve time.
                container.Configure(x => x.For(settingsType).Use(configurationFactory.Create(settingsType)));
            }
        }

        #region External to stores setting
        /// <summary>
        /// Registering the externally stored settings
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assemblies"></param>
        public static void RegisterExternalSettingsThatCanBeDefaultedInAssemblies(this IContainer container,
            params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                container.RegisterExternalSettingsThatCanBeDefaulted(assembly);
            }
        }

        private static void RegisterExternalSettingsThatCanBeDefaulted(this IContainer container,
            Assembly assembly)
        {
            // Keeps ConfigurationProvider-sourced interfaces that also carry
            // CanBeDefaultedIfNoExternalSettingsAttribute. The filter in
            // RegisterSettingsFromPosWebThatRequireExternalConfiguration takes the rest, so
            // together they cover every ConfigurationProvider-sourced settings interface.
            var settingsTypes = assembly.SafeGetTypes()
                .Where(x => x.IsInterface && x.HasCustomAttribute<SettingsAttribute>())
                .Where(x => x.GetCustomAttribute<SettingsAttribute>().Source == ConfigurationSource.ConfigurationProvider)
                .Where(x => x.HasCustomAttribute<CanBeDefaultedIfNoExternalSettingsAttribute>());
            var configurationFactory = container.GetInstance<IConfigurationFactory>();
            foreach (var settingsType in settingsTypes)
            {
                container.Configure(x => x.For(settingsType).Use(configurationFactory.Create(settingsType)));
            }
        }

        /// <summary>
        /// Registering the externally stored settings
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assembly"></param>
        /// <remark> There is chicken and egg problem between registering settings and registering devices in the POS therefore we need to register 
        /// settings that can't be defaulted first </remark>
        private static void RegisterSettingsFromPosWebThatRequireExternalConfiguration(this IContainer container,
            Assembly assembly)
        {
            // The complement of the defaultable filter: ConfigurationProvider-sourced interfaces
            // without the defaultable marker, whose creation needs the external configuration to
            // be available.
            var settingsTypes = assembly.SafeGetTypes()
                .Where(x => x.IsInterface && x.HasCustomAttribute<SettingsAttribute>())
                .Where(x => x.GetCustomAttribute<SettingsAttribute>().Source == ConfigurationSource.ConfigurationProvider)
                .Where(x => !x.HasCustomAttribute<CanBeDefaultedIfNoExternalSettingsAttribute>());
            var configurationFactory = container.GetInstance<IConfigurationFactory>();
            foreach (var settingsType in settingsTypes)
            {
                container.Configure(x => x.For(settingsType).Use(configurationFactory.Create(settingsType)));
            }
        }
        #endregion

        /// <summary> This method should be used only for Point of Sale app to allow the station to complete its 'wake up' process
        /// bu requrieing devices feom Backoffice  </summary>
        /// <param name="container"></param>
        /// <param name="assemblies"></param>
        public static void WaitForDeviceRegistration(this IContainer container, Assembly[] assemblies)
        {
            // Must be called before device registration to give POS DB time to wake 
            foreach (var assembly in assemblies)
            {
                container.RegisterSettingsFromPosWebThatRequireExternalConfiguration(assembly);
                container.RegisterDevicesInAssembly(assembly);
            }
        }

        private static void RegisterDependenciesInAssembly(this IContainer container, Assembly assembly)
        {
            // The attribute array is read once; each type is then registered once per interface it
            // implements.
            var dependencyTypes = assembly.SafeGetTypes().Where(x => x.HasCustomAttribute<DependencyAttribute>()).ToArray();
            for (var i = 0; i < dependencyTypes.Length; i++)
            {
                var type = dependencyTypes[i];
                var dependencyAttribute = type.GetCustomAttribute<DependencyAttribute>();
                // GetInterfaces includes inherited interfaces. A class implementing IB, where IB
                // extends IC, is registered for both IB and IC, and a class with no interfaces is
                // not registered at all.
                var interfaces = type.GetInterfaces();
                for (var j = 0; j < interfaces.Length; j++)
                {
                    var @interface = interfaces[j];
                    // Named registrations use Name.ToString() as the key, which is the string
                    // ServiceResolverByName later passes to GetInstance.
                    if (dependencyAttribute.IsNamed)
                    {
                        switch (dependencyAttribute.LifetimeScope)
                        {
                            case LifetimeScope.Transient:
                                container.Configure(x => x.For(@interface).Use(type).Named(dependencyAttribute.Name.ToString()).Transient());
                                break;
                            case LifetimeScope.AlwaysUnique:
                                container.Configure(x => x.For(@interface).Use(type).Named(dependencyAttribute.Name.ToString()).AlwaysUnique());
                                break;
                            case LifetimeScope.Singleton:
                                container.Configure(x => x.For(@interface).Use(type).Named(dependencyAttribute.Name.ToString()).Singleton());
                                break;
                            case LifetimeScope.ContainerScoped:
                                container.Configure(x => x.For(@interface).Use(type).Named(dependencyAttribute.Name.ToString()).ContainerScoped());
                                break;
                            case LifetimeScope.ThreadLocal:
                                // ThreadLocal is given as the lifecycle argument of For rather
                                // than through a chained call like the other scopes.
                                container.Configure(x => x.For(@interface, Lifecycles.ThreadLocal).Use(type).Named(dependencyAttribute.Name.ToString()));
                                break;
                        }
                    }
                    else
                    {
                        // For an unnamed registration StructureMap makes the latest Use the
                        // default, so when two scanned classes share an interface, the one
                        // registered later is returned by GetInstance.
                        switch (dependencyAttribute.LifetimeScope)
                        {
                            case LifetimeScope.Transient:
                                container.Configure(x => x.For(@interface).Use(type).Transient());
                                break;
                            case LifetimeScope.AlwaysUnique:
                                container.Configure(x => x.For(@interface).Use(type).AlwaysUnique());
                                break;
                            case LifetimeScope.Singleton:
                                container.Configure(x => x.For(@interface).Use(type).Singleton());
                                break;
                            case LifetimeScope.ContainerScoped:
                                container.Configure(x => x.For(@interface).Use(type).ContainerScoped());
                                break;
                            case LifetimeScope.ThreadLocal:
                                container.Configure(x => x.For(@interface, Lifecycles.ThreadLocal).Use(type));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for the attribute scan; ContainerExtensions calls it before any settings
        /// registration.
        /// </summary>
        public static void RegisterDependenciesInAssemblies(this IContainer container, Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                container.RegisterDependenciesInAssembly(assembly);
            }
        }

        /// <summary>
        /// Registers devices only, without the settings step that WaitForDeviceRegistration runs
        /// first for each assembly.
        /// </summary>
        public static void RegisterDevicesInAssemblies(this IContainer container, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                container.RegisterDevicesInAssembly(assembly);
            }
        }

        /// <summary>
        /// Register the devices implementing <see cref="IDevice"/> interface.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assembly"></param>
        private static void RegisterDevicesInAssembly(this IContainer container, Assembly assembly)
        {
            // Selects any type marked with DeviceAttribute; it does not check that the type
            // implements IDevice.
            var deviceTypes = assembly.SafeGetTypes().Where(x => x.HasAttribute<DeviceAttribute>());
            foreach (var deviceType in deviceTypes)
            {
                var deviceAttribute = deviceType.GetCustomAttribute<DeviceAttribute>();
                // Each device is keyed by its attribute Name under IDevice and shared as a
                // singleton, so resolving the same name always returns one instance.
                container.Configure(x => x.For(typeof(IDevice)).Use(deviceType).Named(deviceAttribute.Name).Singleton());
            }
        }
    }
}
