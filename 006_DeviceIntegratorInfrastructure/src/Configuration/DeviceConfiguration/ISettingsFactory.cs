/*
 * Creates a settings object for a type, given either as a Type or generically.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public interface ISettingsFactory
    {
        object Create(Type type);

        T Create<T>() where T : class;
    }
}
