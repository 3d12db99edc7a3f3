/*
 * Locker protocol over TCP/IP, initialized with an address, a port, optional frame bytes and a
 * password; it is disposable.
 */
using System;
using System.Net;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol;

public interface ITcpIpLockerProtocol : ILockerProtocol, IDisposable
{
    void Initialize(IPAddress lockersAddress, int lockersPort, byte startOfFrame = 0, byte endOfFrame = 0, string optionalPassword = null);
}
