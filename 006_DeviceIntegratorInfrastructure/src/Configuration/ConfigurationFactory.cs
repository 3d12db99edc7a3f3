/*
 * Builds settings objects by sending each requested type to the source-specific factory named by
 * its SettingsAttribute. The generic extension casts the result to the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.SourceFactories;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public static class ConfigurationFactoryExtensions
    {
        public static T Create<T>(this IConfigurationFactory configurationFactory)
            where T : class
        {
            // The as cast yields null when the created object is not a T, instead of throwing.
            return configurationFactory.Create(typeof(T)) as T;
        }
    }

    [Dependency]
    public sealed class ConfigurationFactory : IConfigurationFactory
    {
        private readonly IEnumerable<ISourceConfigurationFactory> _factories;

        public ConfigurationFactory(IEnumerable<ISourceConfigurationFactory> factories)
        {
            _factories = factories;
        }

        [CanBeNull]
        public object Create(Type type)
        {
            var attribute = type.GetCustomAttribute<SettingsAttribute>();
            // The type must carry SettingsAttribute, and exactly one registered factory must have
            // a matching Source; otherwise the attribute is null or Single throws.
            return _factories.Single(x => x.Source == attribute.Source).Create(type);
        }
    }
}
