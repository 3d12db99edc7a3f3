/*
 * Lets SignalR obtain hubs from the container, so hub constructor dependencies are resolved there.
 * Release hands each hub back to the container once SignalR is done with it.
 */
using Microsoft.AspNetCore.SignalR;
using StructureMap;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public class StructureMapHubActivator<THub> : IHubActivator<THub> where THub : Hub
    {
        private readonly IContainer _container;

        public StructureMapHubActivator(IContainer container)
        {
            _container = container;
        }

        public THub Create()
        {
            return _container.GetInstance<THub>();
        }

        public void Release(THub hub)
        {
            _container.Release(hub);
        }
    }
}
