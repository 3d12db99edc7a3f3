/*
 * Disposable device whose Initialize reports success as a bool.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IDevice : IDisposable
    {
        bool Initialize();
    }
}
