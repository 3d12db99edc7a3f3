/*
 * Returns a one-element array holding the device assembly loaded by name; Assembly.Load throws if
 * it cannot be found.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    [Dependency]
    public sealed class DevicesAssembliesProvider : IDevicesAssembliesProvider
    {
        public Assembly[] Provide()
        {
            return new[] { Assembly.Load("DeviceIntegrator.Devices") };
        }
    }
}
