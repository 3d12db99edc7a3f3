/*
 * Picks the client wrapper for a connection kind by asking the name-based service resolver for the
 * registration whose name is the enum value's text.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

[Dependency]
public  class MadaapiClientWrapperResolver : IMadaapiClientWrapperResolver
{
    private readonly IServiceResolverByName _serviceResolver;

    public MadaapiClientWrapperResolver(IServiceResolverByName serviceResolver)
    {
        _serviceResolver = serviceResolver;
    }

    public IMadaapiClientWrapper Resolve(GeideaImplementationType implementationType)
    {
        // For example, GeideaImplementationType.TcpIp looks up "TcpIp", so registration names must
        // match the enum member names exactly.
        return _serviceResolver.ResolveByName<IMadaapiClientWrapper>(implementationType.ToString());
    }
}
