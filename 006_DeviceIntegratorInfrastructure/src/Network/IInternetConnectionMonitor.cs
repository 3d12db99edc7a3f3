/*
 * Monitors the internet connection and raises events when it is lost or restored.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Network
{
    public interface IInternetConnectionMonitor
    {
        event Action InternetConnectionLost;

        event Action InternetReconnected;

        void StartMonitoring();

        void StopMonitoring();
    }
}
