/*
 * Looks up DeviceMetadata for a type, returned as an IOptional.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using System;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IDeviceMetadataProvider
    {
        IOptional<DeviceMetadata> GetMetadataFor(Type type);
    }
}
