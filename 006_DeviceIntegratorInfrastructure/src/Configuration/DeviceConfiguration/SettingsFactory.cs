/*
 * Resolves settings objects from the StructureMap container by type; the generic form casts with
 * as, so a mismatched instance comes back as null instead of throwing.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using StructureMap;
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    [Dependency]
    public sealed class SettingsFactory : ISettingsFactory
    {
        private readonly IContainer _container;

        public SettingsFactory(IContainer container)
        {
            _container = container;
        }

        public object Create(Type type)
        {
            return _container.GetInstance(type);
        }

        public T Create<T>() where T : class
        {
            return Create(typeof(T)) as T;
        }
    }
}
