using System.Reflection;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.Wrappers;

[Dependency]
internal class EntryPointLocationProvider : IEntryPointLocationProvider
{
    /// <summary>
    /// Path of the entry assembly, behind an interface so callers can substitute it.
    /// </summary>
    public string Provide()
    {
        return Assembly.GetEntryAssembly()!.Location;
    }
}
