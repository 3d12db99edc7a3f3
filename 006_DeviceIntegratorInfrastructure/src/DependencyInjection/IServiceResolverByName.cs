/*
 * Resolves a service of type T from its registered name.
 */
namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public interface IServiceResolverByName
    {
        T ResolveByName<T>(string serviceName);
    }
}
