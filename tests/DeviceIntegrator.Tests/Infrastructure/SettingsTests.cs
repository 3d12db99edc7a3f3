using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.Configuration.SourceFactories;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Quaratro.Common.Logs;
using StructureMap;
using Xunit;
using ValueType = DeviceIntegrator.Infrastructure.Configuration.DeviceConfig.ConfigValueType;

namespace DeviceIntegrator.Tests.Infrastructure
{
    /// <summary>
    /// Keys are the prefix plus the property name, for example Tests.Device.Number. The defaulting
    /// attribute lets this interface be registered in the first step, using the DeviceKey defaults.
    /// </summary>
    [Settings("Tests.Device.", ConfigurationSource.ConfigurationProvider)]
    [CanBeDefaultedIfNoExternalSettings]
    public interface ITestDeviceSettings
    {
        [DeviceKey("7", ValueType.Integer)]
        int Number { get; }

        [DeviceKey("250", ValueType.Time)]
        int Delay { get; }

        /// <summary>
        /// An empty Boolean default reads as false.
        /// </summary>
        [DeviceKey("", ValueType.Boolean)]
        bool Enabled { get; }

        [DeviceKey("plain", ValueType.Text)]
        string Name { get; }

        [DeviceKey("192.168.0.10", ValueType.IP)]
        string Address { get; }
    }

    /// <summary>
    /// Without the defaulting attribute, this interface is registered only by
    /// WaitForDeviceRegistration.
    /// </summary>
    [Settings("Tests.External.", ConfigurationSource.ConfigurationProvider)]
    public interface ITestExternalSettings
    {
        [DeviceKey("1", ValueType.Integer)]
        int Number { get; }
    }

    [Settings("Tests.App.", ConfigurationSource.AppSettings)]
    public interface ITestAppSettings
    {
        /// <summary>
        /// DefaultValue applies when the app setting is missing. Path has none and depends on a
        /// configured value.
        /// </summary>
        [DefaultValue(30)]
        int Interval { get; }

        string Path { get; }
    }

    public class SettingsTests
    {
        /// <summary>
        /// Serves DeviceConfig entries from a list each test fills, so the test controls the whole
        /// device configuration.
        /// </summary>
        private sealed class ConfigurationCacheStub : IConfigurationCache
        {
            public List<DeviceConfig> Configs { get; } = new();

            public IList<DeviceConfig> GetDevicesConfigs() => Configs;
        }

        private readonly ConfigurationCacheStub _cache = new();

        private StructureMap.IContainer CreateContainer(params (string Key, string Value)[] appSettings)
        {
            var container = StructureMapContainerFactory.CreateContainer();
            // App settings reach IConfiguration for AppSettings sources. Device values come only
            // from the cache stub.
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(appSettings.ToDictionary(x => x.Key, x => x.Value)).Build();
            container.Configure(x =>
            {
                x.For<IConfiguration>().Use(configuration);
                x.For<IConfigurationCache>().Use(_cache);
                x.For<IConfigurationFactory>().Use<ConfigurationFactory>();
                // One source factory is added for each ConfigurationSource used by the interfaces
                // above.
                x.For<ISourceConfigurationFactory>().Add<AppSettingsSourceConfigurationFactory>();
                x.For<ISourceConfigurationFactory>().Add<ConfigurationProviderSourceConfigurationFactory>();
                x.For<ISettingsFactory>().Use<SettingsFactory>();
            });
            return container;
        }

        /// <summary>
        /// Registers every settings interface of the test and Infrastructure assemblies, as the
        /// start-up does in two steps, and makes T through the SettingsFactory.
        /// </summary>
        private T Create<T>(params (string Key, string Value)[] appSettings) where T : class
        {
            var container = CreateContainer(appSettings);
            container.RegisterDiDependenciesInAssemblies(typeof(SettingsTests).Assembly);
            container.WaitForDeviceRegistration(new[] { typeof(SettingsTests).Assembly, typeof(ISettingsFactory).Assembly });
            return container.GetInstance<ISettingsFactory>().Create<T>();
        }

        /// <summary>
        /// Only key and value matter here. The other fields are null and the flag is false.
        /// </summary>
        private void Configure(string key, string value) => _cache.Configs.Add(new DeviceConfig(key, value, null, null, null, false, null));

        [Fact]
        public void DefaultsApply_WhenNoDeviceConfigurationExists()
        {
            var settings = Create<ITestDeviceSettings>();

            Assert.Equal((7, 250, false, "plain", "192.168.0.10"), (settings.Number, settings.Delay, settings.Enabled, settings.Name, settings.Address));
        }

        [Theory]
        [InlineData("42", "1500", "true", 42, 1500, true)]
        [InlineData("x", "", "yes", 0, 250, false)]
        public void DeviceConfigValues_AreConvertedByValueType(string number, string delay, string enabled, int expectedNumber, int expectedDelay, bool expectedEnabled)
        {
            Configure("Tests.Device.Number", number);
            Configure("Tests.Device.Delay", delay);
            Configure("Tests.Device.Enabled", enabled);
            Configure("Tests.Device.Name", "Front desk");

            var settings = Create<ITestDeviceSettings>();

            Assert.Equal((expectedNumber, expectedDelay, expectedEnabled, "Front desk"), (settings.Number, settings.Delay, settings.Enabled, settings.Name));
        }

        [Fact]
        public void AppSettings_AreReadUnderPrefix_WithDefaultValue()
        {
            var settings = Create<ITestAppSettings>(("Tests.App.Path", "updates"));

            Assert.Equal((30, "updates"), (settings.Interval, settings.Path));
        }

        [Fact]
        public void OnlyDefaultableExternalSettings_AreRegisteredBeforeDeviceRegistration()
        {
            Configure("Tests.External.Number", "5");
            var container = CreateContainer();
            var assemblies = new[] { typeof(SettingsTests).Assembly };

            container.RegisterDiDependenciesInAssemblies(assemblies);
            // After the first step, the defaultable interface resolves with its defaults and the
            // other one is not registered yet.
            Assert.Equal(7, container.GetInstance<ITestDeviceSettings>().Number);
            Assert.Null(container.TryGetInstance<ITestExternalSettings>());

            // The second step registers the rest, which then reads the configured 5.
            container.WaitForDeviceRegistration(assemblies);
            Assert.Equal(5, container.GetInstance<ITestExternalSettings>().Number);
        }

        [Fact]
        public void SelectedDevices_DefaultToEmpty_AndAreReadUnderTheDeviceInterfaceName()
        {
            // A selected device is keyed by its interface name alone, with no settings prefix.
            Configure("IReceiptPrinter", "EpsonPrinter");

            var devices = Create<ISelectedDevicesSettings>().GetAll().ToList();

            var printer = Assert.Single(devices, x => x.Type == "IReceiptPrinter");
            Assert.Equal(("EpsonPrinter", LogFile.ReceiptPrinter), (printer.Name, printer.LogFile));
            Assert.All(devices.Where(x => x != printer), x => Assert.Equal(string.Empty, x.Name));
            // Each of the 16 device types appears once. Types with no configuration get an empty
            // name.
            Assert.Equal(16, devices.Select(x => x.Type).Distinct().Count());
        }
    }
}
