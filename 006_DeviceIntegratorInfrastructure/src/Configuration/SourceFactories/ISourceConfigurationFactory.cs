/*
 * Per-source settings factory; Source tells which ConfigurationSource it serves.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.SourceFactories
{
    public interface ISourceConfigurationFactory
    {
        ConfigurationSource Source { get; }

        object Create(Type type);
    }
}
