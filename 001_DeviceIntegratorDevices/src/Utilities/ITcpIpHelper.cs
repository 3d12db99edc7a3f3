/*
 * Ensures a NetworkStream can be read or written; both timeouts default to 20.
 */
using System.Net.Sockets;

namespace DeviceIntegrator.Devices.Utilities;

public interface ITcpIpHelper
{
    void EnsureStreamCanBeRead(NetworkStream stream,int timeout = 20);
    void EnsureStreamCanBeWritten(NetworkStream stream, int timeout = 20);
}
