/*
 * Builds the device configuration set by passing the assemblies found by the assemblies provider
 * to the configuration provider.
 */
namespace SignalRHost.Configuration.Handlers;

using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

[Dependency]
public sealed class GetConfigurationHandler : IGetConfigurationHandler
{
    private readonly IDeviceConfigurationsProvider _deviceConfigurationsProvider;
    private readonly IDevicesAssembliesProvider _devicesAssembliesProvider;

    public GetConfigurationHandler(IDeviceConfigurationsProvider deviceConfigurationsProvider,
        IDevicesAssembliesProvider devicesAssembliesProvider)
    {
        _deviceConfigurationsProvider = deviceConfigurationsProvider;
        _devicesAssembliesProvider = devicesAssembliesProvider;
    }

    /// <summary>
    /// The assemblies are fetched again on each call, so every request reflects what Provide
    /// returns at that moment.
    /// </summary>
    public DeviceConfigurations Handle() => _deviceConfigurationsProvider.Get(false, _devicesAssembliesProvider.Provide());
}
