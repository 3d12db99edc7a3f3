using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using Microsoft.Extensions.Configuration;
using Quaratro.Common;

namespace DeviceIntegrator.Tests.Terminals
{
    /// <summary>
    /// The program's start in small: Infrastructure and the Devices' dependencies registered as the
    /// service does, the terminals' and the report printing's settings made from the given device
    /// configuration, the devices registered by name, and the configured devices initialized.
    /// </summary>
    internal static class TerminalHost
    {
        private sealed class Cache : IConfigurationCache
        {
            public IList<DeviceConfig> Configs { get; } = new List<DeviceConfig>();
            public IList<DeviceConfig> GetDevicesConfigs() => Configs;
        }

        public static StructureMap.IContainer Start(string terminal, params (string Key, string Value)[] config)
        {
            var cache = new Cache();
            // The chosen terminal's name goes in last, under the key IElavonTerminalIpProvider,
            // after the caller's entries.
            foreach (var (key, value) in config.Append(("IElavonTerminalIpProvider", terminal)))
                cache.Configs.Add(new DeviceConfig(key, value, null, null, null, false, null));

            var container = StructureMapContainerFactory.CreateContainer();
            container.Configure(x =>
            {
                // Left empty, so every device setting has to come from the cache.
                x.For<IConfiguration>().Use(new ConfigurationBuilder().Build());
                x.For<IApplicationExitCancellationTokenManager>().Use<ApplicationExitCancellationTokenManager>().Singleton();
            });
            var infrastructure = typeof(IDevice).Assembly;
            var devices = typeof(ITransactionTerminal).Assembly;
            container.RegisterDiDependenciesInAssemblies(infrastructure);
            container.RegisterDependenciesInAssemblies(new[] { devices });
            // Registered after the assembly scans, so this cache becomes the default over any
            // IConfigurationCache they registered.
            container.Configure(x => x.For<IConfigurationCache>().Use(cache));
            // Device registration has to finish before the configuration factory is resolved
            // below.
            container.WaitForDeviceRegistration(new[] { infrastructure });

            var factory = container.GetInstance<IConfigurationFactory>();
            // Only settings interfaces in the transaction-terminal namespaces, plus the
            // report-printing settings, are built from the cache. Each becomes a fixed instance
            // registered before the devices themselves.
            foreach (var settings in devices.SafeGetTypes().Where(t => t.IsInterface && t.HasCustomAttribute<SettingsAttribute>()
                         && (t.Namespace.StartsWith("DeviceIntegrator.Devices.TransactionTerminal") || t == typeof(IRdlcPrintSettings))))
                container.Configure(x => x.For(settings).Use(factory.Create(settings)));
            container.RegisterDevicesInAssemblies(devices);

            // Only the devices named in the configuration are initialized.
            container.GetInstance<IDeviceInitializer>().InitializeConfiguredDevices();
            return container;
        }
    }
}
