/*
 * Builds DeviceConfigurations from the given assemblies; includeVirtual defaults to false.
 */
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public interface IDeviceConfigurationsProvider
    {
        DeviceConfigurations Get(bool includeVirtual = false, params Assembly[] assemblies);
    }
}
