/*
 * Adapts a StructureMap container to the ASP.NET Core service provider factory. Services from the
 * IServiceCollection are copied into the container passed to the constructor, which then supplies
 * the IServiceProvider.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using StructureMap;

namespace DeviceIntegrator.Infrastructure.DependencyInjection
{
    public class StructureMapContainerFactory : IServiceProviderFactory<Container>
    {
        private readonly Container _container;

        public StructureMapContainerFactory(Container container)
        {
            _container = container;
        }

        /// <summary>
        /// Adds the logger injection policy; the factory does not call this itself, so callers
        /// create the container here and pass it to the constructor.
        /// </summary>
        public static Container CreateContainer() =>
            new Container(x =>
            {
                x.Policies.Add<NLogCtorInjectionPolicy>();
            });

        public Container CreateBuilder(IServiceCollection services)
        {
            // Populate the container using the service collection
            _container.Configure(config => config.Populate(services));
            return _container;
        }

        public IServiceProvider CreateServiceProvider(Container containerBuilder)
        {
            // The argument is not used; the stored container is the same one CreateBuilder
            // populated and returned.
            return _container.GetInstance<IServiceProvider>();
        }
    }
}
