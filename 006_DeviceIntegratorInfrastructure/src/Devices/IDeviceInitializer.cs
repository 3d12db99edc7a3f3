/*
 * Initializes the configured devices; it is disposable and also handles service stop.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IDeviceInitializer : IDisposable, IServiceStopHandler
    {
        void InitializeConfiguredDevices();
    }
}
