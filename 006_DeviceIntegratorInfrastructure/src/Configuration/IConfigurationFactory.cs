/*
 * Names the two configuration sources and declares a factory that builds a settings object for a
 * type.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public enum ConfigurationSource
    {
        ConfigurationProvider,
        AppSettings
    }

    public interface IConfigurationFactory
    {
        object Create(Type type);
    }
}
