/*
 * Resolves a service by the name it was registered under, such as a DependencyAttribute Name or a
 * device's DeviceAttribute name.
 */
using StructureMap;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    [Dependency]
    public class ServiceResolverByName : IServiceResolverByName
    {
        private readonly IContainer _container;

        public ServiceResolverByName(IContainer container)
        {
            _container = container;
        }

        public T ResolveByName<T>(string serviceName)
        {
            return _container.GetInstance<T>(serviceName);
        }
    }
}
