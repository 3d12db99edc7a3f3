/*
 * Resolves devices by name from the StructureMap container. A blank or whitespace name returns
 * None, default or null instead of calling the container.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using StructureMap;
using System;

namespace DeviceIntegrator.Infrastructure.Devices
{
    [Dependency]
    public sealed class DeviceFactory : IDeviceFactory
    {
        private readonly IContainer _container;

        public DeviceFactory(IContainer container)
        {
            _container = container;
        }

        public IOptional<T> TryCreate<T>(string name) where T : class, IDevice
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return Optional<T>.None();
            }

            // Only a blank name gives None; any other name goes to Create, so a failed resolution
            // surfaces from there rather than as None.
            return Optional<T>.Some(Create<T>(name));
        }

        public T Create<T>(string name) where T : IDevice
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return default(T);
            }

            // Always asks for the IDevice registration under this name, then casts, so the named
            // instance must actually be a T.
            return (T)_container.GetInstance(typeof(IDevice), name);
        }

        public IDevice Create(Type type, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            return (IDevice)_container.GetInstance(type, name);
        }
    }
}
