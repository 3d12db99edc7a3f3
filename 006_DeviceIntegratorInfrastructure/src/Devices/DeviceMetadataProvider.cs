/*
 * Builds, once per singleton, a map from each type in the given assemblies that carries
 * DeviceAttribute to that attribute, and answers lookups by type from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using StructureMap.TypeRules;

namespace DeviceIntegrator.Infrastructure.Devices
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public sealed class DeviceMetadataProvider : IDeviceMetadataProvider
    {
        private readonly IReadOnlyDictionary<Type,DeviceAttribute> _deviceMetadatas;

        public DeviceMetadataProvider(params Assembly[] assemblies)
        {
            // SafeGetTypes skips types that fail to load; passing the same assembly twice produces
            // duplicate keys, which makes ToDictionary throw.
            _deviceMetadatas = assemblies.SelectMany(s => s.SafeGetTypes())
                .Where(x => x.HasAttribute<DeviceAttribute>())
                .ToDictionary(k => k, x => x.GetCustomAttribute<DeviceAttribute>());
        }

        public IOptional<DeviceMetadata> GetMetadataFor(Type type)
        {
            if (_deviceMetadatas.ContainsKey(type))
            {
                // The attribute's Name becomes TypeName; a type without the attribute yields None.
                return Optional<DeviceMetadata>.Some(new DeviceMetadata(_deviceMetadatas[type].DisplayName, _deviceMetadatas[type].Name));
            }

            return Optional<DeviceMetadata>.None();
        }
    }
}
