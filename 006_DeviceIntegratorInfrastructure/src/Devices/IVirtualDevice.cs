/*
 * Device that runs an action with untyped arguments and returns an untyped result.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IVirtualDevice : IDevice, IDisposable
    {
        object DoAction(params object[] args);
    }
}
