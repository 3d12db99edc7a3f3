/*
 * Supplies the assemblies that hold device types.
 */
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public interface IDevicesAssembliesProvider
    {
        Assembly[] Provide();
    }
}
